/*
 * Runs the settings panel. On start it shows the stick element only in test mode, sets up or
 * removes the promotion entry, and destroys the remove-ads, VIP and Facebook entries that don't
 * apply. It then lays out the remaining scroll items once with Resort. Registration with the sound
 * and user-data managers in Awake lets mute changes swap the on/off visuals and lets purchases
 * remove the matching entry and lay out the list again. Rating is tracked across an app pause:
 * GoToRate records when the user left, and OnApplicationPause thanks and credits them only if they
 * stayed away long enough.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using System;

public class GameUISetting : MonoBehaviour, UserDataDelegate, SoundManagerDelegate
{
    /// <summary>
    /// OnSoundChanged keeps exactly one of these two regions active, matching the sound manager's
    /// muted state.
    /// </summary>
    public Transform SoundOnRegion, SoundOffRegion;
    public NMultiLanguageUIText SoundState;
    /// <summary>
    /// FirstElementStick is the anchor that the topmost item follows in Resort and is never sorted
    /// itself; the direct children of ScrollContent are the items that Resort lays out.
    /// </summary>
    public RectTransform FirstElementStick, ScrollContent;
    public RectTransform ElementRemoveAd;
    public RectTransform ElementVipService;
    public RectTransform ElementFacebookLogin;
    public RectTransform ElementFacebookLogout;
    public RectTransform ElementFacebookInvite;

    public GameUIPromotion ElementPromotion;

    public Text Version;

    /// <summary>
    /// Minimum number of seconds the user must stay away after GoToRate for the return to count as
    /// a rating; OnApplicationPause compares against it with &gt;=.
    /// </summary>
    static float TIME_TO_GAIN = 14f;
    /// <summary>
    /// GoToRate sets this and the first resume clears it, so each rating click gets only one check.
    /// </summary>
    bool IsRating = false;
    /// <summary>
    /// Stays at MaxValue until GoToRate stores the real leave time.
    /// </summary>
    DateTime LeavingTime = DateTime.MaxValue;

    void Awake()
    {
        // Registered in Awake and unregistered in OnDestroy, so callbacks only reach this panel
        // while it exists.
        Singleton<SoundManager>.Instance.AddDelegate(this);
        Singleton<UserDataManager>.Instance.AddDelegate(this);
    }

    // Use this for initialization
    void Start()
    {
        if (Constant.TEST_MODE)
            FirstElementStick.gameObject.SetActive(true);
        else
            FirstElementStick.gameObject.SetActive(false);

        PromotionInfo info = InhouseSDK.Instance.SavedPromotionInfo;

        // The promotion is set up only in user mode, with saved info that is available and an
        // existing element; in every other case it is removed.
        if (InhouseSDK.Instance.IsUserMode && info != null && info.IsAvailable && ElementPromotion != null && ElementPromotion.gameObject != null)
        {
            ElementPromotion.SetupWithPromotionInfo(info, false);
        }
        else
        {
            // Every removal in Start passes resort false, so the list is not laid out several
            // times; the single Resort call below does it once.
            RemovePromotion(false, false);
        }

        if (Singleton<UserDataManager>.Instance.DidUserBuyNoAd())
            RemoveNoAd(false, false);

        if (Singleton<UserDataManager>.Instance.DidUserBuyVipService())
            RemoveVipService(false, false);

        if (FBManager.IsLoggedIn())
            RemoveFBLogin(false, false);
        else
        {
            RemoveFBInvite(false, false);
            RemoveFBLogout(false, false);
        }

        // Lays out the items that survived the removals above, with no animation.
        Resort(true);

        Version.text = InhouseConstant.CurrentVersion;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        // Unregisters only while the manager instance still evaluates true.
        if (Singleton<SoundManager>.Instance)
            Singleton<SoundManager>.Instance.RemoveDelegate(this);

        if (Singleton<UserDataManager>.Instance)
            Singleton<UserDataManager>.Instance.RemoveDelegate(this);
    }

    #region UserDataDelegate
    public void OnUserDataChanged(UserDataEvent uEvent, object value)
    {
        switch (uEvent)
        {
            // A purchase made while the panel is open removes its entry and re-lays out the list
            // with immediately false.
            case UserDataEvent.USER_DID_BUY_VIP_SERVICE:
                RemoveVipService(true, false);
                break;

            case UserDataEvent.USER_DID_BUY_NO_AD:
                RemoveNoAd(true, false);
                break;
        }
    }
    #endregion

    void Resort(bool immediately)
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in ScrollContent.transform)
        {
            // Only active children count. The Remove methods deactivate an entry before calling
            // Destroy, because Destroy takes effect at the end of the frame; the deactivated entry
            // therefore drops out here in the same frame.
            if (child.gameObject.activeSelf && child != FirstElementStick)
                children.Add(child.gameObject);
        }

        // Returning here keeps the children[children.Count - 1] access below from running on an
        // empty list.
        if (children.Count == 0)
            return;

        Debug.Log("---- NOW RESORT SETTINGS");

        // Sorts by descending anchored y, so the visual order is top to bottom: y values 0, -120
        // and -60 sort to 0, -60, -120.
        children.Sort(delegate (GameObject X, GameObject Y)
        {
            return -1 * X.GetComponent<RectTransform>().anchoredPosition.y.CompareTo(Y.GetComponent<RectTransform>().anchoredPosition.y);
        });
        

        for (int i = 0; i < children.Count; i++)
        {
            // The first item follows the stick with zero padding and always immediately; each
            // later item follows its predecessor with HOME_ITEM_PADDING and the caller's
            // immediately flag.
            if (i == 0)
                children[i].GetComponent<GameUIFollowItem>().Setup(FirstElementStick, 0f, true);
            else
                children[i].GetComponent<GameUIFollowItem>().Setup(children[i - 1].GetComponent<RectTransform>(), Constant.HOME_ITEM_PADDING, immediately);
        }

        // The bottom item is passed on with SCROLL_END_PADDING.
        ScrollContent.GetComponent<GameUITransformFixLastItem>().SetLastItem(children[children.Count - 1].GetComponent<RectTransform>(), Constant.SCROLL_END_PADDING);
    }

    #region SoundManagerDelegate
    public void OnSoundChanged()
    {
        if (Singleton<SoundManager>.Instance.SoundMuted)
        {
            SoundOnRegion.gameObject.SetActive(false);
            SoundOffRegion.gameObject.SetActive(true);
            SoundState.SetMultiLanguageKey("Off");
        }
        else
        {
            SoundOnRegion.gameObject.SetActive(true);
            SoundOffRegion.gameObject.SetActive(false);
            SoundState.SetMultiLanguageKey("On");
        }
    }
    #endregion

    #region Onclick
    public void OnRateClick()
    {
        GoToRate();
    }

    public void OnSoundClick()
    {
        // The visuals are not changed here; they update when the sound manager calls back into
        // OnSoundChanged.
        Singleton<SoundManager>.Instance.SwitchState();
    }

    public void OnMoregameClick()
    {
        Application.OpenURL(InhouseConstant.WEB_SITE);
    }

    public void OnLeaderboardClick()
    {

    }

    public void OnFanpageClick()
    {
        Application.OpenURL(InhouseConstant.FAN_PAGE);
    }

    public void OnLanguageClick()
    {
        if (SingletonMono<GameUI>.Instance)
        {
            SingletonMono<GameUI>.Instance.ShowLanguagePanel();
        }
    }

    public void OnAboutClick()
    {

    }

    public void OnContactClick()
    {
        Application.OpenURL(InhouseConstant.ABOUT_US);
    }

    public void OnRemoveAdClick()
    {
        Singleton<IAPManager>.Instance.BuyProductID(InhouseConstant.IAP_NO_ADS);
    }

    public void OnRestorePurchasesClick()
    {
        Singleton<IAPManager>.Instance.RestorePurchases();
    }

    #endregion

    public void RemovePromotion(bool resort, bool immediately)
    {
        // Unity's null check treats a destroyed object as null, so a second removal of the same
        // entry returns here without resorting.
        if (ElementPromotion == null || ElementPromotion.transform == null || ElementPromotion.transform.gameObject == null)
            return;

        ElementPromotion.gameObject.SetActive(false);
        Destroy(ElementPromotion.gameObject);

        if (resort)
            Resort(immediately);
    }

    public void RemoveNoAd(bool resort, bool immediately)
    {
        if (ElementRemoveAd == null || ElementRemoveAd.gameObject == null)
            return;

        ElementRemoveAd.gameObject.SetActive(false);
        Destroy(ElementRemoveAd.gameObject);

        if (resort)
            Resort(immediately);
    }

    public void RemoveFBLogin(bool resort, bool immediately)
    {
        if (ElementFacebookLogin == null || ElementFacebookLogin.gameObject == null)
            return;

        ElementFacebookLogin.gameObject.SetActive(false);
        Destroy(ElementFacebookLogin.gameObject);

        if (resort)
            Resort(immediately);
    }

    public void RemoveFBLogout(bool resort, bool immediately)
    {
        if (ElementFacebookLogout == null || ElementFacebookLogout.gameObject == null)
            return;

        ElementFacebookLogout.gameObject.SetActive(false);
        Destroy(ElementFacebookLogout.gameObject);

        if (resort)
            Resort(immediately);
    }

    public void RemoveFBInvite(bool resort, bool immediately)
    {
        if (ElementFacebookInvite == null || ElementFacebookInvite.gameObject == null)
            return;

        ElementFacebookInvite.gameObject.SetActive(false);
        Destroy(ElementFacebookInvite.gameObject);

        if (resort)
            Resort(immediately);
    }

    public void RemoveVipService(bool resort, bool immediately)
    {
        if (ElementVipService == null || ElementVipService.gameObject == null)
            return;

        ElementVipService.gameObject.SetActive(false);
        Destroy(ElementVipService.gameObject);

        if (resort)
            Resort(immediately);
    }

    public void GoToRate()
    {
        IsRating = true;
        // The leave time is stored before the store page opens, so the app's pause follows it.
        LeavingTime = DateTime.Now;
        Debug.Log("Leave at: " + LeavingTime);
        Application.OpenURL(InhouseConstant.RatingURL);
    }

    void ShowPopupThankYou()
    {
        DialogManager.Instance.SetLabel(string.Empty, string.Empty, "OK");
        DialogManager.Instance.ShowSubmitDialog(Singleton<NLANG>.Instance.GetString("Rating Thank"), (bool obj) =>
        {
        });
    }

    private void OnApplicationPause(bool paused)
    {
        // Pauses unrelated to rating are ignored.
        if (IsRating == false)
            return;

        Debug.Log("Rating function");

        // Only the resume (paused false) is evaluated. For example, a return 20 seconds after
        // leaving passes the 14 second threshold and triggers the thank-you and UserRated; a
        // return after 5 seconds does nothing and, with IsRating already cleared, is never checked
        // again.
        if (!paused)
        {
            Debug.Log("Return in: " + (DateTime.Now - LeavingTime).TotalSeconds);
            IsRating = false;

            if ((DateTime.Now - LeavingTime).TotalSeconds >= TIME_TO_GAIN)
            {
                ShowPopupThankYou();
                Singleton<UserDataManager>.Instance.UserRated();
            }
        }
    }

    public void OnLogoutClick()
    {
        FBManager.Logout();

        // The EventSystem is deactivated so no further UI input is taken during the one-second
        // wait before the fade.
        if (GameObject.Find("EventSystem") != null)
            GameObject.Find("EventSystem").SetActive(false);

        StartCoroutine(WaitAndGo());
    }

    IEnumerator WaitAndGo()
    {
        yield return new WaitForSeconds(1f);

        // LastSessionIndex is reset to 0 before fading back into the game UI scene.
        GameUI.LastSessionIndex = 0;
        NFader.DoFade_GameUIScene();
    }
}
