/*
 * Drives the challenge result screen. Setup fills in the song name and score, then either
 * celebrates a new best with effects and sound or shows the stored best for the mode, and slides
 * the items in. Awake shows or removes the promotion, and Start plays a sound and polls video-ad
 * availability every second. The buttons replay (spending lives or opening the life shop), go
 * home, open shops or the promotion link, play a rewarded video, or start the rating flow. The
 * rating reward is decided in OnApplicationPause from how long the app was away.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class ChallengeOverPanel : SingletonMono<ChallengeOverPanel> {
  public Text GameModeValue;
  public Text TPSValue;
  public Text NewBest;
  public RectTransform PopupContainer;

  public GameUILevel LevelPanel;
  public GameUIShop ShopLifePanel;
  public GameUIShop ShopMusicPanel;
  public GameUIShop ShopDiamondPanel;

  public GameUIPromotion ThePromotion;

  public Button VideoButton;
  public RectTransform VideoImage;
  public RectTransform LoadingButton;

  private GameMode TargetGameMode;
  private string PromotionLink = string.Empty;

  static float OPEN_ANIM_TIME = .4f;
  static float TIME_TO_GAIN = 14;

  public ParticleSystem[] GoldenEffects;

  public RectTransform[] Items;

  private bool IsRating;
  private DateTime LeavingTime = DateTime.MaxValue;

  /// <summary>
  /// Returns before touching any label or animation when songID has no row in the song table, so
  /// the panel stays as it was laid out.
  /// </summary>
  public void Setup(GameMode gMode, string songID, float value, bool newBest) {
    TargetGameMode = gMode;

    SongTable.Row targetRow = Singleton<LCDataManager>.Instance.SongTable.RowList.Find(x => x.SongID == songID);
    if (targetRow == null) return;

    GameModeValue.text = targetRow.SongName;
    TPSValue.text = value.ToString(Constant.CHAlLENGE_FLOAT_FORMAT);
    if (newBest) {
      NewBest.GetComponent<NMultiLanguageUIText>().SetMultiLanguageKeyAndValues("Your new best", string.Empty);
      NewBest.color = Color.red;
      DoGoldenBuzzEffect();
      Singleton<SoundManager>.Instance.PlaySoundName_Other_Pass1_short();
    } else {
      // Any mode other than the three challenge modes only logs a warning and leaves the best text
      // unchanged. The label still turns white and the items still animate.
      if (gMode == GameMode.BeginnerMode) {
        NewBest.GetComponent<NMultiLanguageUIText>().SetMultiLanguageKeyAndValues("Your Best", Singleton<UserDataManager>.Instance.User.BestBeginnerChallenge.ToString(Constant.CHAlLENGE_FLOAT_FORMAT));
      } else if (gMode == GameMode.SkilledMode) {
        NewBest.GetComponent<NMultiLanguageUIText>().SetMultiLanguageKeyAndValues("Your Best", Singleton<UserDataManager>.Instance.User.BestSkilledChallenge.ToString(Constant.CHAlLENGE_FLOAT_FORMAT));
      } else if (gMode == GameMode.MasterMode) {
        NewBest.GetComponent<NMultiLanguageUIText>().SetMultiLanguageKeyAndValues("Your Best", Singleton<UserDataManager>.Instance.User.BestMasterChallenge.ToString(Constant.CHAlLENGE_FLOAT_FORMAT));
      } else {
        Debug.LogWarning("Wrong logic, return");
      }
      NewBest.color = Color.white;
    }

    this.DoAnim(() => { });
  }

  private void DoGoldenBuzzEffect() {
    Transform panelContainerTrans = GameObject.Find("FR Layer").transform;
    foreach (ParticleSystem p in GoldenEffects) {
      GameObject effect = Instantiate(p).gameObject;
      effect.transform.SetParent(panelContainerTrans, false);
    }
  }

  /// <summary>
  /// Polls once per second for as long as this component and its game object exist. While no ad is
  /// ready, the loading indicator replaces the video button.
  /// </summary>
  private IEnumerator CheckVideoStatus() {
    while (this != null && gameObject != null) {
      if (InhouseSDK.Instance.IsThereAnyVideoAd()) {
        VideoButton.enabled = true;
        VideoImage.gameObject.SetActive(true);
        LoadingButton.gameObject.SetActive(false);
      } else {
        VideoButton.enabled = false;
        VideoImage.gameObject.SetActive(false);
        LoadingButton.gameObject.SetActive(true);  
      }
      yield return new WaitForSeconds(1f);
    }
  }

  void Awake() {
    PromotionInfo pInfo = InhouseSDK.Instance.SavedPromotionInfo;
    // The promotion appears only in user mode with saved, available info. Otherwise its object is
    // destroyed and PromotionLink stays empty, so OnPromotionClick does nothing.
    if (InhouseSDK.Instance.IsUserMode && pInfo != null && pInfo.IsAvailable) {
      ThePromotion.gameObject.SetActive(true);
      ThePromotion.SetupWithPromotionInfo(pInfo, true);
      PromotionLink = pInfo.PromotionLink;
    } else {
      ThePromotion.gameObject.SetActive(false);
      Destroy(ThePromotion.gameObject);
    }
  }

  void Start() {
    Singleton<SoundManager>.Instance.PlaySoundName_Other_FailPage();
    StartCoroutine(CheckVideoStatus());
  }
  
  void Update () {
  }

  /// <summary>
  /// Offsets each item 800 units to alternating sides (first left, next right) and tweens its x
  /// back to 0 over 0.4 seconds with y kept. The callback runs after the same 0.4 seconds.
  /// </summary>
  private void DoAnim(UnityAction callback) {
    int dir = 1;
    if (Items != null && Items.Length > 0) {
      foreach (RectTransform r in Items) {
        if (r == null) continue;
        r.anchoredPosition += (Vector2.left * 800) * dir;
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

  #region UI Event

  public void OnPromotionClick() {
    if (PromotionLink != null && !PromotionLink.Equals(string.Empty)) {
      Application.OpenURL(PromotionLink);
    }
  }

  public void OnFreeDiamondClick() {
    // Returns early when no ad is ready. Diamonds are granted only when the video reports
    // Finished, not for any other result.
    if (!InhouseSDK.Instance.IsThereAnyVideoAd()) return;

    InhouseSDK.Instance.ShowVideoAdFlow((VideoAdResult result) => {
      if (result == VideoAdResult.Finished) {
        Singleton<UserDataManager>.Instance.UserChangeDiamond(Constant.DIAMOND_WATCH_VIDEO);
        Singleton<SoundManager>.Instance.PlaySoundName_Other_Diamond();
      }
    });
  }

  /// <summary>
  /// Records when the player left for the rating page; OnApplicationPause measures the time away
  /// from this moment.
  /// </summary>
  public void GoToRate() {
    IsRating = true;
    LeavingTime = DateTime.Now;
    Debug.Log("Leave at: " + LeavingTime);
    Application.OpenURL(InhouseConstant.RatingURL);
  }

  private void ShowPopupThankYou() {
    DialogManager.Instance.SetLabel(string.Empty, string.Empty, "OK");
    DialogManager.Instance.ShowSubmitDialog(Singleton<NLANG>.Instance.GetString("Rating Thank"), (bool obj) => {});
  }

  private void OnApplicationPause(bool paused) {
    // LeavingTime is read only after GoToRate has set it, since IsRating guards this path.
    if (!IsRating) return;

    Debug.Log("Rating function");
    // Check time out
    // Show popup
    if (!paused) {
      Debug.Log("Return in: " + (System.DateTime.Now - LeavingTime).TotalSeconds);
      // IsRating is cleared on the first resume whatever the duration, so each rating click gets
      // exactly one check. Returning after 20 seconds (at least 14) shows the thanks popup and
      // marks the user rated; returning after 10 seconds gives nothing.
      IsRating = false;
      if ((System.DateTime.Now - LeavingTime).TotalSeconds >= TIME_TO_GAIN) {
        this.ShowPopupThankYou();
        Singleton<UserDataManager>.Instance.UserRated();
      }
    } 
  }

  // RATE US
  public void OnRateUsClick() {
    this.GoToRate();
  }

  public void OnShareClick() {

  }
  #endregion

  public void OnReplayClick() {
    // Each mode spends its own life cost and then fades to the challenge play scene. With fewer
    // lives than the cost, nothing is spent and the life shop opens instead; for example, 2 lives
    // against a cost of 3 opens the shop.
    if (TargetGameMode == GameMode.BeginnerMode) {
      if (Singleton<UserDataManager>.Instance.User.Life >= Constant.LIFE_COST_PER_BEGINNER_CHALLENGE) {
        Singleton<UserDataManager>.Instance.UserUseLife(Constant.LIFE_COST_PER_BEGINNER_CHALLENGE);
        Singleton<SoundManager>.Instance.PlaySoundName_Other_Life();
        this.ReplaySchedule();
      } else {
        this.ShowLifeShop(true);
      }
    } else if (TargetGameMode == GameMode.SkilledMode) {
      if (Singleton<UserDataManager>.Instance.User.Life >= Constant.LIFE_COST_PER_SKILLED_CHALLENGE) {
        Singleton<UserDataManager>.Instance.UserUseLife(Constant.LIFE_COST_PER_SKILLED_CHALLENGE);
        Singleton<SoundManager>.Instance.PlaySoundName_Other_Life();
        this.ReplaySchedule();
      } else {
        this.ShowLifeShop(true);
      }
    } else if (TargetGameMode == GameMode.MasterMode) {
      if (Singleton<UserDataManager>.Instance.User.Life >= Constant.LIFE_COST_PER_MASTER_CHALLENGE) {
        Singleton<UserDataManager>.Instance.UserUseLife(Constant.LIFE_COST_PER_MASTER_CHALLENGE);
        Singleton<SoundManager>.Instance.PlaySoundName_Other_Life();
        this.ReplaySchedule();
      } else {
        this.ShowLifeShop(true);
      }
    } else {
      Debug.LogWarning("Wrong logic, return");
      return;
    }
  }

  private void ReplaySchedule() {
    NFader.DoFade_PlayScene_ChallengeMode();
  }

  public void OnHomeClick() {
    NFader.DoFade_GameUIScene();
  }

  // POPUP
  public void ShowLifeShop(bool blur) {
    GameUIShop g = Instantiate(ShopLifePanel);
    g.transform.SetParent(PopupContainer.transform, false);
    g.SetupBlur(blur);
  }

  public void ShowMusicShop(bool blur) {
    GameUIShop g = Instantiate(ShopMusicPanel);
    g.transform.SetParent(PopupContainer.transform, false);
    g.SetupBlur(blur);
  }

  public void ShowDiamondShop(bool blur) {
    // When purchases aren't available, a loading message dialog appears instead of the diamond
    // shop.
    if (Singleton<IAPManager>.Instance.IAPAvailable()) {
      GameUIShop g = Instantiate(ShopDiamondPanel);
      g.transform.SetParent(PopupContainer.transform, false);
      g.SetupBlur(blur);
    } else {
      DialogManager.Instance.SetLabel(string.Empty, string.Empty, "OK");
      DialogManager.Instance.ShowSubmitDialog(Singleton<NLANG>.Instance.GetString("Purchase Loading"), (bool obj) => { });
    }
  }

  public void ShowLevelPanel(bool blur) {
    GameUILevel g = Instantiate(LevelPanel);
    g.transform.SetParent(PopupContainer.transform, false);
    g.SetupBlur(blur);
  }

  /// <summary>
  /// Unlike the overload above, this leaves the level panel's blur setting untouched.
  /// </summary>
  public void ShowLevelPanel() {
    GameUILevel g = Instantiate(LevelPanel);
    g.transform.SetParent(PopupContainer.transform, false);
  }
}
