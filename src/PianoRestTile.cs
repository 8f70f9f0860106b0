using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PianoRestTile : PianoTile {

	// Use this for initialization
	void Awake () {
        // Clear rather than disabled, so the tile still keeps its place and size in the layout.
        if (!Constant.TEST_MODE)
        {
            GetComponent<Image>().color = Color.clear;
        }
	}

    void Start()
    {
      
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
