/*
 * Blinks the tile's image on start by tweening its alpha to zero and back, four times in one
 * DOTween sequence.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PianoRedTile : PianoTile {

	// Use this for initialization
	void Start () {
        Color iniColor = GetComponent<Image>().color;
        Color targetColor = new Color(iniColor.r, iniColor.g, iniColor.b, 0f);
        Sequence seq = DOTween.Sequence();
        // Four rounds of two 0.1 s tweens last 0.8 s and end on the original color.
        for(int i=0;i<4;i++)
        {
            seq.Append(GetComponent<Image>().DOColor(targetColor, 0.1f));
            seq.Append(GetComponent<Image>().DOColor(iniColor, 0.1f));
        }
        

    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
