/*
 * A G-lane block: it shows the main score's CoreNode and adds one child block per sub-score,
 * placed by its Delay and sized by its Length within the block's own height.
 */
using UnityEngine;
using UnityEngine.UI;

public class TSongNode_GScore : TSongNode
{
	public GSongScore Score;
	public Text MainNodeValue;

	public bool IsMainKey = false;

	public GameObject SubnodePrototype;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void SetSongScore(GSongScore score)
	{
		Score = score;
		MainNodeValue.text = score.MainScore.CoreNode;

		// Units per score-length unit, so sizeDelta must be set first, as GenerateGScoreNode does.
		// Example: height 58 and Length 4 give 15, so a sub-score with Delay 2 and Length 1 sits
		// 30 units up with height 13.
		float blockHeight = (GetComponent<RectTransform>().sizeDelta.y + 2) / score.MainScore.Length;

		foreach (var subscore in score.SubScores)
		{
			var node = Instantiate(SubnodePrototype);
			node.SetActive(true);
			node.transform.SetParent(SubnodePrototype.transform.parent, false);
			node.transform.localPosition =
				SubnodePrototype.transform.localPosition + Vector3.up * blockHeight * subscore.Delay;
			node.GetComponent<RectTransform>().sizeDelta =
				new Vector2(node.GetComponent<RectTransform>().sizeDelta.x,
					blockHeight * subscore.Score.Length - 2);
		}
	}
}
