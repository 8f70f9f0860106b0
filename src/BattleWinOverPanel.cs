/*
 * Runs the battle win screen. Start fades in a dark backdrop, and once that fade ends it slides
 * the result items into place and plays the golden particle effects with a sound. Callers fill the
 * slots from a user list. The receive button grants a diamond reward, waits one second and fades
 * back to the game UI scene.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class BattleWinOverPanel : MonoBehaviour {
  public List<BattleWinOverPanelSlot> Slots;
  public RectTransform[] Items;
  public ParticleSystem[] GoldenEffects;
  static float OPEN_ANIM_TIME = 0.8f;

  void Start() {
    GetComponent<Image>().color = new Color(0, 0, 0, 0);
    Sequence showSeq = DOTween.Sequence();
    showSeq.Append(GetComponent<Image>().DOFade(0.75f, 0.8f).SetEase(Ease.Linear));
    int dir = 1;
    // Pushes the items to alternating sides before the backdrop fade: the first 800 units left,
    // the second 800 units right, and so on. A null entry is skipped without flipping the side.
    if (Items != null && Items.Length > 0) {
      foreach (RectTransform r in Items) {
        if (r == null) continue;
        r.anchoredPosition += (Vector2.left * 800) * dir;
        dir *= -1;
      }
    }

    showSeq.AppendCallback(() => {
      this.DoAnim(() => { });
      this.DoGoldenBuzzEffect();
    });
  }

  /// <summary>
  /// Fills slot i from user i, so Slots must hold at least as many entries as users. Extra slots
  /// are left untouched.
  /// </summary>
  public void SetupWithUsers(List<OLUser> users) {
    for (int i = 0; i < users.Count; ++i) {
      this.Slots[i].SetupWithUser(users[i]);
    }
  }

  private void DoAnim(UnityAction callback) {
    int dir = 1;
    if (Items != null && Items.Length > 0) {
      foreach (RectTransform r in Items) {
        if (r == null) continue;
        r.anchoredPosition += (Vector2.left * 800) * dir;
        // Only x is tweened back to 0; each item keeps its current y.
        r.DOAnchorPos(new Vector2(0, r.anchoredPosition.y), OPEN_ANIM_TIME).SetEase(Ease.OutQuad);
        dir *= -1;
      }
    }

    Sequence showSeq = DOTween.Sequence();
    showSeq.AppendInterval(OPEN_ANIM_TIME);
    showSeq .AppendCallback(() => {
      if (callback != null) callback();
    });
  }

  private void DoGoldenBuzzEffect() {
    Transform panelContainerTrans = GameObject.Find("FR Layer").transform;
    foreach (ParticleSystem p in GoldenEffects) {
      GameObject effect = Instantiate(p).gameObject;
      effect.transform.SetParent(panelContainerTrans, false);
    }
    Singleton<SoundManager>.Instance.PlaySoundName_Other_Pass1_short();
  }

  public void OnReceiveClick() {
    // Deactivating the event system blocks further clicks while the reward and the scene fade run.
    if (GameObject.Find("EventSystem") != null) GameObject.Find("EventSystem").SetActive(false);

    Sequence seq = DOTween.Sequence();
    seq.AppendCallback(() => {
      // Reward equals the per-battle diamond cost times the maximum users, e.g. 2 × 4 = 8.
      Singleton<UserDataManager>.Instance.UserChangeDiamond(Constant.DIAMOND_COST_PER_ONLINE_BATTLE * Constant.ONLINE_MAX_USERS);
      Singleton<SoundManager>.Instance.PlaySoundName_Other_Diamond();
    });
    seq.AppendInterval(1f);
    seq.AppendCallback(() => {
      NFader.DoFade_GameUIScene();
    });
  }

  void Update() {
  }
}
