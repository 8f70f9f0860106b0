using UnityEngine;
using UnityEngine.UI;

public class TSongNode_Parabreak : TSongNode
{
	public int ID;
	/// <summary>
	/// Read by TPlayPanel to change scroll speed when this break passes.
	/// </summary>
	public float BaseBeat;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void SetupWithParagraph(SongParagraph para)
	{
		ID = para.ID;
		BaseBeat = para.BaseBeats;
	}

	public void SetupWithParagraph(GSongParagraph para)
	{
		ID = para.ID;
		BaseBeat = para.BaseBeats;
	}
}
