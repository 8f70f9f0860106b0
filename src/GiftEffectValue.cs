/*
 * Shared gift counter that shows an icon and an amount. It starts invisible, and each Bump pops
 * it, holds it, fades it out and deactivates it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GiftEffectValue : MonoBehaviour {
  public Image Icon;
  public Text Value;

  public Sprite MusicSprite;
  public Sprite LifeSprite;
  public Sprite DiamondSprite;

  void Start() {
    Icon.DOFade(0, 0);
    Value.DOFade(0, 0);
    gameObject.SetActive(true);
  }

  void Update() {}

  public void Bump(GiftType giftType, int value) {
    switch(giftType) {
      case GiftType.MUSIC_SMALL:
        Icon.sprite = MusicSprite;
        break;
      case GiftType.MUSIC_BIG:
        Icon.sprite = MusicSprite;
        break;
      case GiftType.LIFE:
        Icon.sprite = LifeSprite;
        break;
      case GiftType.DIAMOND:
        Icon.sprite = DiamondSprite;
        break;
      // Types without a case, such as RANDOM, clear the icon.
      default:
        Icon.sprite = null;
        break;
    }
    Icon.SetNativeSize();

    Value.text = value.ToString();

    // Kills the previous sequence and its fades so a new gift restarts the pop and the hide timer.
    DOTween.Kill(this);
    transform.localScale = new Vector3(1, 1, 1);
    gameObject.SetActive(true);

    Icon.DOFade(1, 0);
    Value.DOFade(1, 0);

    // Timeline in base-speed units: 1 to grow, 1 to shrink, 20 to hold, then a 2-unit fade
    // overlapping a 2-unit wait before deactivation, 24 units in all.
    Sequence seq = DOTween.Sequence().SetId(this);
    seq.Append(transform.DOScale(Constant.TOP_LABEL_BIG_BUMP_SCALE, Constant.TOP_LABEL_BASE_SPEED));
    seq.Append(transform.DOScale(1f, Constant.TOP_LABEL_BASE_SPEED));
    seq.AppendInterval(Constant.TOP_LABEL_BASE_SPEED * 20);
    seq.AppendCallback(() => {
      Icon.DOFade(0, Constant.TOP_LABEL_BASE_SPEED * 2).SetId(this);
      Value.DOFade(0, Constant.TOP_LABEL_BASE_SPEED * 2).SetId(this);
    });
    seq.AppendInterval(Constant.TOP_LABEL_BASE_SPEED * 2);
    seq.AppendCallback(() => {
      gameObject.SetActive(false);
    });
  }
}
