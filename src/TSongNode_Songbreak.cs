using UnityEngine;

/// <summary>
/// Carries no data. Its type alone makes TPlayPanel quit when it passes.
/// </summary>
public class TSongNode_Songbreak : TSongNode
{
	// Use this for initialization
	void Start() {
	}
	
	// Update is called once per frame
	void Update() {
	}
}
