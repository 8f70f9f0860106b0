using UnityEngine;
using UnityEngine.UI;

public class TSongNode_Score : TSongNode
{
	public SongScore Score;
	public Text CoreNodeString;

	/// <summary>
	/// True only for line 0, the main line.
	/// </summary>
	public bool IsMainKey = false;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void SetSongScore(SongScore score, bool main)
	{
		Score = score;
		CoreNodeString.text = Score.CoreNode;
		IsMainKey = main;
	}
}
