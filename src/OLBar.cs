using UnityEngine;
using System.Collections.Generic;

public class OLBar : MonoBehaviour {
	private List<OLUser> Users;
	public List<OLBarSlot> Bars;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Users pair with Bars by index, so both lists must have the same order and count; a mismatch
	/// leaves every bar unset.
	/// </summary>
	public void SetupWithUsers(List<OLUser> users)
	{
		Users = users;
		if (Users.Count == Bars.Count) {
			for (int i = 0; i < Bars.Count; ++i)
				Bars [i].SetupWithUser (Users [i]);
		} else {
			Debug.LogWarning ("Wrong logic, Users and Bars not match");
		}
	}
}
