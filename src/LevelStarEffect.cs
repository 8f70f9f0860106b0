/*
 * Pops an icon from zero scale to 0.32, holds it for EFFECT_REST_TIME, fades its Image out and
 * then destroys the object. SetupStar and SetupScrown pick the sprite and size the Image to it, so
 * they are called right after Instantiate, before Start runs.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelStarEffect : MonoBehaviour {
	public Sprite CrownSprite;
	public Sprite StarSprite;

	public static float EFFECT_ANIM_TIME = 0.2f;
	public static float EFFECT_REST_TIME = 1f;
	// Use this for initialization
	void Start () {
		GetComponent<RectTransform> ().localScale = Vector2.zero;
		Sequence seq = DOTween.Sequence ();
		seq.Append (GetComponent<RectTransform> ().DOScale (0.32f, EFFECT_ANIM_TIME));
		seq.AppendInterval (EFFECT_REST_TIME);
		seq.Append (GetComponent<Image>().DOFade(0f, EFFECT_ANIM_TIME));
		seq.AppendCallback (delegate {
			Destroy(gameObject);
		});
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void SetupScrown()
	{
		GetComponent<Image> ().sprite = CrownSprite;
		GetComponent<Image> ().SetNativeSize();
	}

	public void SetupStar()
	{
		GetComponent<Image> ().sprite = StarSprite;
		GetComponent<Image> ().SetNativeSize();
	}
}
