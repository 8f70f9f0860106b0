/*
 * Drives the main menu scene. Awake initializes the shared manager singletons and saves user data.
 * Start may schedule a promotion popup and then reopens the last tab. Switching tabs leaves one of
 * four panels active and stores the index in a static field, which survives scene loads and is
 * read by the bottom tab bar. The Show methods place new panel instances under PopupContainer.
 * Rating has two steps: GoToRate stamps the leave time and opens a URL, and OnApplicationPause
 * grants the rating only if the app resumes after enough seconds away.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

 
public class GameUI : SingletonMono<GameUI>
{
    /// <summary>
    /// Set only by GoToRate, and read only while IsRating is true, so the MaxValue start is never
    /// measured against.
    /// </summary>
    private DateTime LeavingTime = DateTime.MaxValue;
    /// <summary>
    /// Tab index: 0 home, 1 music, 2 hall, 3 setting. It is static, so it lasts across scene loads,
    /// letting Start reopen the same tab and GameUIBottomTab highlight it.
    /// </summary>
    public static int LastSessionIndex = 0;

    public RectTransform PopupContainer;
    public GameUIHome HomePanel;
    public GameUIMusic MusicPanel;
    public GameUISetting SettingPanel;
    public GameUIHall HallPanel;

    public GameUILevel LevelPanel;
    public GameUIShop ShopLifePanel;
    public GameUIShop ShopMusicPanel;
    public GameUIShop ShopDiamondPanel;
    public GameUIOLRoom OLRoomPanel;

    /// <summary>
    /// Static, so once a promotion has been shown, later Start calls in the same run do not
    /// schedule it again.
    /// </summary>
    static bool FIRST_PROMOTION = false;
    public RectTransform PopupPromotePrototype;

    public SongPlayerPanel PlayerPanel;
    public GameUILanguagePanel LanguagePanel;

    /// <summary>
    /// Seconds the user must stay away after GoToRate for the return to count as a rating.
    /// </summary>
    private static float TIME_TO_GAIN = 14f;
    private bool IsRating = false;

    /// <summary>
    /// Awake runs before Start on this scene's active objects, so these managers are ready when
    /// Start reads the user level and the no-ad purchase.
    /// </summary>
    void Awake ()
    {
        Input.multiTouchEnabled = false;

		Singleton<IAPManager>.Instance.Init ();
        InhouseSDK.Instance.Init();
        Singleton<MusicRSManager>.Instance.Init();
        Singleton<SoundManager>.Instance.Init();
        Singleton<LCDataManager>.Instance.Init ();
        Singleton<UserDataManager>.Instance.Init();
        Singleton<OLUserManager>.Instance.Init ();
		Singleton<NLANG> .Instance.Init ();

        Application.targetFrameRate = Constant.APPLICATION_FRAME_RATE;

        Singleton<UserDataManager>.Instance.SaveUserData();
    }

    void Start()
    {
        // A promotion is scheduled only if none was shown this run, the user level reaches the
        // threshold and the user has not bought no-ads.
        if(!FIRST_PROMOTION && Singleton<UserDataManager>.Instance.User.Level >= InhouseConstant.MIN_LEVEL_TO_SHOW_PROMOTION)
        {
            if(!Singleton<UserDataManager>.Instance.DidUserBuyNoAd())
            {
                StartCoroutine(WaitAndShowPromotion());
            }
        }
        // Restores the last open tab; before any tab was chosen the static is 0, which is the home
        // tab.
        OnTabClick(LastSessionIndex);
    }

    IEnumerator WaitAndShowPromotion ()
    {
        // Waits half a second, then stores whether the popup actually appeared, so a failed
        // attempt is retried on the next Start.
        yield return new WaitForSeconds(0.5f);
        FIRST_PROMOTION = ShowPromotion();
    }
    
    public bool ShowPromotion ()
    {
        var promotionInfo = InhouseSDK.Instance.SavedPromotionInfo;
        // Shows nothing and returns false unless the SDK is in user mode and holds promotion info
        // marked available.
        if(InhouseSDK.Instance.IsUserMode && promotionInfo != null && promotionInfo.IsAvailable)
        {
            Debug.Log("Show Promotion");
            var popup = Instantiate(PopupPromotePrototype.gameObject).GetComponent<RectTransform>();
            // Passing false keeps the prefab's local layout instead of its world position; the
            // popup is then centered in the container.
            popup.SetParent(PopupContainer.transform, false);
            popup.transform.localPosition = Vector3.zero;
            popup.GetComponent<PromotionPopup>().CloseCallback = () => { };
            popup.GetComponent<PromotionPopup>().SetupWithPromotionInfo(promotionInfo);

            return true;
        }

        return false;
    }

    void Update ()
    {

    }

    /// <summary>
    /// Any index other than 0 to 3 shows the home panel, but the index is still stored as given.
    /// </summary>
    public void OnTabClick (int index)
    {
        switch(index)
        {
            case 0: 
                OnTabHomeClick ();
                break;
            case 1: 
                OnTabMusicClick ();
                break;
            case 2: 
                OnTabHallClick ();
                break;
            case 3: 
                OnTabSettingClick ();
                break;
            default:
                OnTabHomeClick ();
                break;
        }

        LastSessionIndex = index;
    }

    void OnTabHomeClick ()
    {
        Debug.Log("Go Tab Home");
        HomePanel.gameObject.SetActive(true);
        MusicPanel.gameObject.SetActive(false);
        SettingPanel.gameObject.SetActive(false);
        HallPanel.gameObject.SetActive(false);
    }
    
    void OnTabMusicClick ()
    {
        Debug.Log("Go Tab Music");
        MusicPanel.gameObject.SetActive(true);
        // Refresh runs after activation, so the music list is refreshed every time this tab opens.
        MusicPanel.Refresh();
        HomePanel.gameObject.SetActive(false);
        SettingPanel.gameObject.SetActive(false);
        HallPanel.gameObject.SetActive(false);
    }
    
    void OnTabHallClick ()
    {
        Debug.Log("Go Tab Hall");
        MusicPanel.gameObject.SetActive(false);
        HomePanel.gameObject.SetActive(false);
        SettingPanel.gameObject.SetActive(false);
        HallPanel.gameObject.SetActive(true);
    }
    
    void OnTabSettingClick ()
    {
        Debug.Log("Go Tab Setting");
        MusicPanel.gameObject.SetActive(false);
        HomePanel.gameObject.SetActive(false);
        SettingPanel.gameObject.SetActive(true);
        HallPanel.gameObject.SetActive(false);
    }

    public void UserListenSong(string songID)
    {
        // Finds the row by song ID, then parses the song from the row's file name and opens the
        // player popup with the row's name.
        var songRow = Singleton<LCDataManager>.Instance.SongTable.RowList.Find(x => x.SongID == songID);
        Debug.Log("User play song: " + songRow.SongName);

        ShowPlayPanel(Singleton<MusicRSManager>.Instance.ParsedSongByFileName(songRow.SongFile), songRow.SongName);
    }

    public void ShowPlayPanel (Song song, string songName)
    {
        // Each call creates a new player panel instance; the completion callback passed to it is
        // empty.
        var child = Instantiate(PlayerPanel);
        child.transform.SetParent(PopupContainer.transform, false);
        child.SetupWithSong(song, songName, () => {});
    }

    public void ShowLanguagePanel ()
    {
        var child = Instantiate(LanguagePanel);
        child.transform.SetParent(PopupContainer.transform, false);
    }

    /// <summary>
    /// The shop, level and room panels share one pattern: instantiate the prefab under
    /// PopupContainer and pass the blur flag to SetupBlur.
    /// </summary>
    public void ShowLifeShop(bool blur)
    {
        var child = Instantiate(ShopLifePanel);
        child.transform.SetParent(PopupContainer.transform, false);
        child.SetupBlur(blur);
    }

    public void ShowMusicShop(bool blur)
    {
        var child = Instantiate(ShopMusicPanel);
        child.transform.SetParent(PopupContainer.transform, false);
        child.SetupBlur(blur);
    }

    public void ShowDiamondShop(bool blur)
    {
        // The diamond shop opens only when IAP is available; otherwise a localized "Purchase
        // Loading" dialog with an OK button is shown.
        if(Singleton<IAPManager>.Instance.IAPAvailable()) {
            var child = Instantiate(ShopDiamondPanel);
            child.transform.SetParent(PopupContainer.transform, false);
            child.SetupBlur(blur);
        } else {
            DialogManager.Instance.SetLabel(string.Empty, string.Empty, "OK");
            DialogManager.Instance.ShowSubmitDialog(Singleton<NLANG>.Instance.GetString("Purchase Loading"), (bool obj) => {});
        }
    }

    public void ShowLevelPanel(bool blur)
    {
        var child = Instantiate(LevelPanel);
        child.transform.SetParent(PopupContainer.transform, false);
        child.SetupBlur(blur);
    }

    public void ShowOLBattleRoom(bool blur)
    {
        var child = Instantiate(OLRoomPanel);
        child.transform.SetParent(PopupContainer.transform, false);
        child.SetupBlur(blur);
    }

    public void ReceiveDailyReward (DailyReward reward)
    {
        // The reward is credited first; the sound then depends on its type, and any other type
        // plays no sound.
        Singleton<UserDataManager>.Instance.UserReceivedDailyReward(reward);

        if(reward.code == DailyRewardType.DIAMOND)
            Singleton<SoundManager>.Instance.PlaySoundName_Other_Diamond();

        if(reward.code == DailyRewardType.LIFE)
            Singleton<SoundManager>.Instance.PlaySoundName_Other_Life();

        if(reward.code == DailyRewardType.MUSIC)
            Singleton<SoundManager>.Instance.PlaySoundName_Other_Money();
    }

    public void UserClickUnlockService ()
    {
        Singleton<IAPManager>.Instance.BuyProductID(InhouseConstant.IAP_VIP_SERVICE);
    }

    public void GoToRate ()
    {
        // Arms OnApplicationPause, which times how long the user stays in the opened rating page.
        IsRating = true;
        LeavingTime = DateTime.Now;
        Debug.Log ("Leave at: " + LeavingTime);

        Application.OpenURL(InhouseConstant.RatingURL);
    }

    void ShowPopupThankYou ()
    {
        DialogManager.Instance.SetLabel(string.Empty, string.Empty, "OK");
        DialogManager.Instance.ShowSubmitDialog(Singleton<NLANG>.Instance.GetString("Rating Thank"), (bool obj) => {});
    }

    /// <summary>
    /// Runs on both pause and resume, but only a resume (paused false) while rating is armed has
    /// any effect. Example: if the app resumes 20 seconds after GoToRate, 20 &gt;= 14, so the
    /// thank-you dialog shows and UserRated is recorded. If it resumes after 5 seconds, IsRating is
    /// only disarmed.
    /// </summary>
    void OnApplicationPause (bool paused)
    {
        if(!IsRating)
            return;

        Debug.Log ("Rating function");

        if(!paused)
        {
            Debug.Log("Return in: " + (DateTime.Now - LeavingTime).TotalSeconds);
            // Disarmed on the first resume whatever the elapsed time, so one GoToRate gets at most
            // one check.
            IsRating = false;
            if((DateTime.Now - LeavingTime).TotalSeconds >= TIME_TO_GAIN)
            {
                ShowPopupThankYou();
                Singleton<UserDataManager>.Instance.UserRated();
            }
        }
    }
}
