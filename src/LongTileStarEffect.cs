using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pops a star on a long tile, then removes both images; the star's own GameObject is not destroyed
/// here.
/// </summary>
public class LongTileStarEffect : MonoBehaviour {
    public Image CoreImage;
    public Image CoreEffect;

	// Use this for initialization
	void Awake () {
        
	}

    void Start()
    {
        Bump();
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Timeline with S = STAR_EFFECT_BASE_SPEED: ring grows and fades over 2S, core grows over S,
    /// holds to 1.5S, shrinks over S from 1.5S; both images are destroyed at 2.5S.
    /// </summary>
    void Bump()
    {
        // Core starts invisible at zero scale so the grow-in is the first thing shown.
        CoreImage.transform.localScale = Vector3.zero;
        CoreImage.color = new Color(1f, 1f, 1f, 0f);
        CoreEffect.transform.DOScale(4.2f, Constant.STAR_EFFECT_BASE_SPEED * 2f);
        CoreEffect.DOFade(0f, Constant.STAR_EFFECT_BASE_SPEED * 2f);
        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(() =>
        {
            CoreImage.transform.DOScale(2f, Constant.STAR_EFFECT_BASE_SPEED).SetEase(Ease.OutCubic);
            CoreImage.DOFade(1f, Constant.STAR_EFFECT_BASE_SPEED).SetEase(Ease.OutCubic);
        });
        
        seq.AppendInterval(Constant.STAR_EFFECT_BASE_SPEED * 1.5f);
        
        seq.AppendCallback(() =>
        {
            CoreImage.transform.DOScale(0f, Constant.STAR_EFFECT_BASE_SPEED);
            CoreImage.DOFade(0f, Constant.STAR_EFFECT_BASE_SPEED);
        });
        
        // Waits S, so destruction at 2.5S lands just as the shrink finishes.
        seq.AppendInterval(Constant.STAR_EFFECT_BASE_SPEED * 1f);
        
        seq.AppendCallback(() =>
        {
            Destroy(CoreImage.gameObject);
            Destroy(CoreEffect.gameObject);
        });
    }
}
