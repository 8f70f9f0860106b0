using UnityEngine;
using UnityEngine.UI;

public class TSongNode : MonoBehaviour
{
	public bool Played = false;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Marks the block red once it has been heard. Played stops it from acting twice.
	/// </summary>
	public void CheckPlayed()
	{
		Played = true;
		GetComponent<Image>().color = Color.red;
	}
}
