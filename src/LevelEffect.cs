/*
 * Spawns copies of StarModel under this object, centered horizontally and spaced STAR_PADDING
 * apart: stars for levels 1 to 3, and crowns from level 4 up.
 */
using UnityEngine;

public class LevelEffect : MonoBehaviour {
	public LevelStarEffect StarModel;
	public static float STAR_PADDING = 70;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void GenerateStars(int level){
		bool isCrown = false;
		int starNumbers = -1;
		if (level <= 3) {
			starNumbers = level;
			isCrown = false;
		} else {
			starNumbers = Mathf.Clamp(level - 3, 0, 3);
			isCrown = true;
		}

		if (starNumbers > 0) {
			// With three icons offsetX is 140, so x runs -70, 0, 70. Level 5 gives two crowns at
			// -35 and 35, and level 0 or less spawns nothing.
			float offsetX = (starNumbers - 1) * STAR_PADDING;
			float xPos = -offsetX / 2;
			for (int i = 0; i < starNumbers; ++i) {
				LevelStarEffect Star = Instantiate (StarModel);
				if (isCrown) {
					Star.SetupScrown ();
				} else {
					Star.SetupStar ();
				}
				Star.transform.SetParent (transform, false);
				Star.GetComponent<RectTransform>().anchoredPosition = new UnityEngine.Vector2 (xPos, 0);
				xPos += STAR_PADDING;
			}
		}
	}
}
