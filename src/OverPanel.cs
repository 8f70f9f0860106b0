/*
 * Runs the result screen after a song: DoFlow hands the play to UserPlaySong, fills in the song
 * name, score and best score, and slides the Items in. It then lights one star or crown per earned
 * level with sound and particle bursts, and only afterwards restores input and applies experience,
 * which may open the level-up popup. A coroutine checks every second for a video ad to switch the
 * free-diamond button. The other methods handle replay, home, shops, promotion and rating, and a
 * pause hook rewards a rating after at least TIME_TO_GAIN seconds away.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class OverPanel : SingletonMono<OverPanel>
{
    public Text SongName;

    public Text Score;
    public Text BestScore;

    public Image[] Stars;
    public Sprite StarDarkSprite;
    public Sprite StarLightSprite;

    public Sprite CubDarkSprite;
    public Sprite CubLightSprite;

    public RectTransform PopupContainer;

    public GameUILevel LevelPanel;
    public GameUILevelUp LevelUpPanel;
    public GameUIShop ShopLifePanel;
    public GameUIShop ShopMusicPanel;
    public GameUIShop ShopDiamondPanel;
    public GameUIPromotion ThePromotion;

    public Button VideoButton;
    public RectTransform VideoImage;
    public RectTransform LoadingButton;

    private string PromotionLink = string.Empty;

    private GameObject EventSystem;

	public ParticleSystem BumpEffect;
	public ParticleSystem[] GoldenEffects;

    public RectTransform[] Items;

    private static float OPEN_ANIM_TIME = 0.4f;
    private static float STAR_ANIM_TIME = 0.2f;
    private static float STAR_ANIM_REST = 0.2f;
    /// <summary>
    /// Minimum number of seconds the player must stay away after GoToRate for the return to count
    /// as having rated.
    /// </summary>
    private static float TIME_TO_GAIN = 14;

    private bool IsRating;
    /// <summary>
    /// Stays at MaxValue until GoToRate sets it. IsRating stops OnApplicationPause from measuring
    /// against that default.
    /// </summary>
    private DateTime LeavingTime = DateTime.MaxValue;

    // Use this for initialization
    void Start()
    {
        Singleton<SoundManager>.Instance.PlaySoundName_Other_FailPage();
        StartCoroutine(CheckVideoStatus());
    }

    private IEnumerator CheckVideoStatus()
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, which
        // ends the polling loop.
        while (this != null && gameObject !=null)
        {
            if (InhouseSDK.Instance.IsThereAnyVideoAd())
            {
                VideoButton.enabled = true;
                VideoImage.gameObject.SetActive(true);
                LoadingButton.gameObject.SetActive(false);
            }
            else
            {
                VideoButton.enabled = false;
                VideoImage.gameObject.SetActive(false);
                LoadingButton.gameObject.SetActive(true);
            }

            yield return new WaitForSeconds(1);
        }
    }

    void Awake()
    {
        PromotionInfo pmInfo = InhouseSDK.Instance.SavedPromotionInfo;
		// The promotion shows only in user mode with an available saved promotion. Otherwise it is
		// destroyed and PromotionLink stays empty, so OnPromotionClick does nothing.
		if (InhouseSDK.Instance.IsUserMode && pmInfo != null && pmInfo.IsAvailable) {
			ThePromotion.gameObject.SetActive (true);
			ThePromotion.SetupWithPromotionInfo (pmInfo, true);
			PromotionLink = pmInfo.PromotionLink;
		} else {
			ThePromotion.gameObject.SetActive (false);
			Destroy (ThePromotion.gameObject);
		}
    }

    public void DoFlow(string songID, int level, int score, int exp)
    {
        EventSystem = GameObject.Find("EventSystem");
        // UI input stays off while the screen animates; the last callback of the star sequence
        // turns it back on.
        EventSystem.gameObject.SetActive(false);

        SongTable.Row songRw = Singleton<LCDataManager>.Instance.SongTable.RowList.Find(x => x.SongID == songID);
        if (songRw == null)
            return;

        bool isUpdateRanking = false;
        bool isNewRecord = false;
        Singleton<UserDataManager>.Instance.UserPlaySong(Playfield.SONGID, level, score, ref isNewRecord, ref isUpdateRanking);

        SongName.text = songRw.SongName;

        SetupStarForLevel(level);

        Score.text = score.ToString();

        User.SongRecord sr = Singleton<UserDataManager>.Instance.User.SongRecords.Find(x => x.SongID == songID);
        if (sr != null)
        {
            BestScore.GetComponent<NMultiLanguageUIText>().SetMultiLanguageValues(new string[] { sr.BestScore.ToString() });
        }

        // The nested callbacks fix the order: slide-in, then star effects, then input and
        // experience. This keeps the level-up panel from appearing over running animations.
        DoAnim(delegate ()
        {
            DoStarEffect(level, delegate ()
            {
                EventSystem.gameObject.SetActive(true);
                bool isLevelUp = Singleton<UserDataManager>.Instance.UserChangeExp(exp);
                if (isLevelUp)
                    ShowLevelUpPanel();
            });
        });
    }

    /// <summary>
    /// Uses the same mapping as LevelEffect: levels 1 to 3 give that many stars, 4 to 6 give one to
    /// three crowns, 7 and up stay at three crowns, and level 0 or less calls back at once.
    /// </summary>
    private void DoStarEffect(int level, UnityEngine.Events.UnityAction callback = null)
    {
        bool isCrown = false;
        int starNumbers = -1;
        if (level <= 3)
        {
            starNumbers = level;
            isCrown = false;
        }
        else
        {
            starNumbers = Mathf.Clamp(level - 3, 0, 3);
            isCrown = true;
        }

        if (starNumbers > 0)
        {
            Transform FRLayer = GameObject.Find("FR Layer").transform;

            Sequence seq = DOTween.Sequence();
            // Each slot adds a 0.2 s rest, a sound and burst, then a 0.2 s scale of its Core to 1.
            // Three icons take 1.2 s before the final callback.
            for (int i = 1; i <= starNumbers; ++i)
            {
                // Looked up outside the callback so that each closure captures its own Core, the
                // one at slot index i - 1.
                Transform starCore = Stars[(i - 1)].transform.FindChild("Core");
                seq.AppendInterval(STAR_ANIM_REST);
                seq.AppendCallback(delegate ()
                {
                    if (isCrown)
                        Singleton<SoundManager>.Instance.PlaySoundName_Other_PassOneCrown();
                    else
                        Singleton<SoundManager>.Instance.PlaySoundName_Other_PassPageOne();

					// Converts the Core's world position into FR Layer space and zeroes z, so the
					// burst sits on that layer's plane over the star.
					Vector3 effectPos = FRLayer.InverseTransformPoint (starCore.transform.position);
					effectPos = new Vector3 (effectPos.x, effectPos.y, 0);
					GameObject bumpEffect = Instantiate (BumpEffect).gameObject;
					bumpEffect.transform.SetParent (FRLayer);
					bumpEffect.transform.localPosition = effectPos;
            });
                seq.Append(starCore.DOScale(1f, STAR_ANIM_TIME).SetEase(Ease.OutQuad));
            }
            seq.AppendCallback(delegate ()
            {
                if(callback != null)
                    callback();
            });
        }
        else
        {
            if (callback != null)
                callback();
        }
    }

	/// <summary>
	/// Spawns one copy of each GoldenEffects system inside FR Layer, parented with false so each
	/// keeps its prefab local transform.
	/// </summary>
	private void DoGoldenBuzzEffect(){
		Transform FRLayer = GameObject.Find ("FR Layer").transform;
		foreach (ParticleSystem ps in GoldenEffects) {
			GameObject effect = Instantiate (ps).gameObject;
			effect.transform.SetParent (FRLayer, false);
		}
	}

    /// <summary>
    /// Levels above 3 switch every slot to the Cub sprites, matching the crowns in DoStarEffect.
    /// SetNativeSize after each swap resizes both the frame and the Core to their new sprites.
    /// </summary>
    private void SetupStarForLevel(int level)
    {
        if(level <= 3)
        {
            foreach (Image img in Stars)
            {
                img.sprite = StarDarkSprite;
                img.transform.FindChild("Core").GetComponent<Image>().sprite = StarLightSprite;
				img.SetNativeSize ();
				img.transform.FindChild ("Core").GetComponent<Image> ().SetNativeSize ();
            }
        }
        else
        {
            foreach (Image img in Stars)
            {
                img.sprite = CubDarkSprite;
                img.transform.FindChild("Core").GetComponent<Image>().sprite = CubLightSprite;
				img.SetNativeSize ();
				img.transform.FindChild("Core").GetComponent<Image> ().SetNativeSize ();
			}
        }
    }

    private void DoAnim(UnityEngine.Events.UnityAction callback = null)
    {
        // right flips between 1 and -1, so items are pushed alternately 800 units left and right,
        // then slide to x 0 while keeping their y. An item at x 0 starts at -800 and the next at
        // 800. Null entries are skipped without flipping the side.
        int right = 1;
        if (Items != null && Items.Length > 0)
        {
            foreach (RectTransform rTran in Items)
            {
                if (rTran == null)
                    continue;

                rTran.anchoredPosition = rTran.anchoredPosition + Vector2.left * 800 * right;
                rTran.DOAnchorPos(new Vector2(0, rTran.anchoredPosition.y), OPEN_ANIM_TIME).SetEase(Ease.OutQuad);
                right *= -1;
            }
        }

        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(OPEN_ANIM_TIME);
        seq.AppendCallback(delegate ()
        {
            if (callback != null)
                callback();
        });
    }

    public void OnPromotionClick()
    {
		if (PromotionLink != null && PromotionLink.Length > 0)
        	Application.OpenURL(PromotionLink);
    }

    public void OnFreeDiamondClick()
    {
        if (InhouseSDK.Instance.IsThereAnyVideoAd())
        {
            InhouseSDK.Instance.ShowVideoAdFlow(delegate (VideoAdResult result)
            {
                // Diamonds are granted only when the ad reports Finished; any other result gives
                // nothing.
                if (result == VideoAdResult.Finished)
                {
                    Singleton<UserDataManager>.Instance.UserChangeDiamond(Constant.DIAMOND_WATCH_VIDEO);
                    Singleton<SoundManager>.Instance.PlaySoundName_Other_Diamond();
                }
            });
        }
    }

    public void GoToRate()
    {
        IsRating = true;
        // Saved before the rating page opens, because OnApplicationPause measures the time away
        // from this moment.
        LeavingTime = System.DateTime.Now;
        Debug.Log("Leave at: " + LeavingTime);
        Application.OpenURL(InhouseConstant.RatingURL);
    }

    private void ShowPopupThankYou()
    {
        DialogManager.Instance.SetLabel(string.Empty, string.Empty, "OK");
        DialogManager.Instance.ShowSubmitDialog(Singleton<NLANG>.Instance.GetString("Rating Thank"), delegate (bool obj)
        {
        });
    }

    private void OnApplicationPause(bool paused)
    {
        // Unity passes true when the app goes to the background and false when it returns.
        // IsRating clears on the first return, so a short absence of, say, 10 s uses up the
        // attempt with no reward.
        if (!IsRating)
            return;

        Debug.Log("Rating function");
        if (!paused)
        {
            Debug.Log("Return in: " + (System.DateTime.Now - LeavingTime).TotalSeconds);
            IsRating = false;

            if ((System.DateTime.Now - LeavingTime).TotalSeconds >= TIME_TO_GAIN)
            {
                ShowPopupThankYou();
                Singleton<UserDataManager>.Instance.UserRated();
            }
        }
    }

    public void OnRateUsClick()
    {
        GoToRate();
    }

    public void OnShareClick()
    {
    }

    public void OnReplayClick()
    {
        // Replay needs at least LIFE_COST_PER_SONG lives, and the cost is taken before the fade.
        // With too few lives the life shop opens instead.
        if (Singleton<UserDataManager>.Instance.User.Life >= Constant.LIFE_COST_PER_SONG)
        {
            Singleton<UserDataManager>.Instance.UserUseLife(Constant.LIFE_COST_PER_SONG);
            Singleton<SoundManager>.Instance.PlaySoundName_Other_Life();
            ReplaySchedule();
        }
        else
        {
            ShowLifeShop(true);
        }
    }

    private void ReplaySchedule()
    {
        NFader.DoFade_PlayScene_PlayMode();
    }

    public void OnHomeClick()
    {
        NFader.DoFade_GameUIScene();
    }

    public void ShowLifeShop(bool blur)
    {
        // Each shop opens as a new instance under PopupContainer. SetParent with false keeps the
        // prefab's local layout instead of its world position.
        GameUIShop panel = Instantiate(ShopLifePanel);
        panel.transform.SetParent(PopupContainer.transform, false);
        panel.SetupBlur(blur);
    }

    public void ShowMusicShop(bool blur)
    {
        GameUIShop panel = Instantiate(ShopMusicPanel);
        panel.transform.SetParent(PopupContainer.transform, false);
        panel.SetupBlur(blur);
    }

    public void ShowDiamondShop(bool blur)
    {
        // If IAP is not available, a one-button notice appears instead of the diamond shop.
        if (Singleton<IAPManager>.Instance.IAPAvailable())
        {
            GameUIShop panel = Instantiate(ShopDiamondPanel);
            panel.transform.SetParent(PopupContainer.transform, false);
            panel.SetupBlur(blur);
        }
        else
        {
            DialogManager.Instance.SetLabel(string.Empty, string.Empty, "OK");
            DialogManager.Instance.ShowSubmitDialog(Singleton<NLANG>.Instance.GetString("Purchase Loading"), delegate (bool obj) { });
        }
    }

    public void ShowLevelPanel(bool blur)
    {
        GameUILevel panel = Instantiate(LevelPanel);
        panel.transform.SetParent(PopupContainer.transform, false);
        panel.SetupBlur(blur);
    }

    public void ShowLevelUpPanel()
    {
        GameUILevelUp panel = Instantiate(LevelUpPanel);
        panel.transform.SetParent(PopupContainer.transform, false);
        Singleton<SoundManager>.Instance.PlaySoundName_Other_Pass1_short();

		DoGoldenBuzzEffect ();
    }
}
