using UnityEngine;
using UnityEngine.UI;

public class GameUIMusicTab : MonoBehaviour {

	public Button[] Buttons;

	public Sprite DarkSprite;

	public Sprite LightSprite;

	/// <summary>
	/// Stays -1 until Start copies the last session's tab index.
	/// </summary>
	private int currentIndex = -1;

	// Use this for initialization
	void Start () {
		currentIndex = GameUIMusic.LastSessionIndex;
		Refresh();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnTabClick(int index) {
		// Clicking the tab that is already selected returns early, so GameUIMusic is not notified
		// again.
		if(currentIndex == index) {
			return;
		}

		Debug.Log("On Tab Click: " + index);
		currentIndex = index;

		SingletonMono<GameUIMusic>.Instance.OnTabClick(index);

		Refresh();
	}

	private void Refresh() {
		// light up the selected tab, set all other buttons to dark
		for(int i=0; i<Buttons.Length; i++) {
			if(i == GameUIMusic.LastSessionIndex) {
				Buttons[i].GetComponent<Image>().sprite = LightSprite;
			}
			else {
				Buttons[i].GetComponent<Image>().sprite = DarkSprite;	
			}
		}



	}
}
