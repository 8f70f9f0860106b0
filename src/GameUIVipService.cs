/*
 * Passes a click on to GameUI's UserClickUnlockService when that singleton exists.
 */
using UnityEngine;

public class GameUIVipService : MonoBehaviour {
	void Start () {
	}

	void Update () {
	}

	public void OnClick()
	{
		if(SingletonMono<GameUI>.Instance)
		{
			SingletonMono<GameUI>.Instance.UserClickUnlockService();
		}
	}
}
