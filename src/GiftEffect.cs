/*
 * Floating gift icon. It shows the sprite for its gift type at native size, then from Start rises
 * 200 units while fading out over 0.6 seconds, and destroys itself.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GiftEffect : MonoBehaviour {
  public Sprite MusicSmallSprite;
  public Sprite MusicBigSprite;
  public Sprite LifeSprite;
  public Sprite DiamondSprite;
  public Sprite RandomSprite;

  void Start() {
    this.MoveUp();
  }

  void Update() {}

  public void SetupWithGiftType(GiftType giftType) {
    // A gift type with no case keeps the prefab's sprite.
    switch(giftType) {
      case GiftType.MUSIC_SMALL:
        GetComponent<Image>().sprite = MusicSmallSprite;
        break;
      case GiftType.MUSIC_BIG:
        GetComponent<Image>().sprite = MusicBigSprite;
        break;
      case GiftType.LIFE:
        GetComponent<Image>().sprite = LifeSprite;
        break;
      case GiftType.DIAMOND:
        GetComponent<Image>().sprite = DiamondSprite;
        break;
      case GiftType.RANDOM:
        GetComponent<Image>().sprite = RandomSprite;
        break;
    }

    GetComponent<Image>().SetNativeSize();
  }

  private void MoveUp() {
    // Every tween here and the destroy sequence share this id, so one kill stops them all.
    DOTween.Kill(this);
    float dur = 0.6f;
    GetComponent<RectTransform>().DOAnchorPosY(GetComponent<RectTransform>().anchoredPosition.y + 200, dur).SetId(this);;
    GetComponent<Image>().DOFade(0, dur).SetId(this);;

    Sequence seq = DOTween.Sequence().SetId(this);
    seq.AppendInterval(dur);
    seq.AppendCallback(() => {
      Destroy(gameObject);
    });
  }
}
