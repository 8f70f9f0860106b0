/*
 * Builds the home screen's scrolling feed of cards and keeps it updated. Setup instantiates card
 * prefabs into ScrollContent in a fixed order, and each card follows the one before it through
 * GameUIFollowItem, so the list stacks downward from FirstElementStick. The component listens for
 * user-data events to remove the VIP, rate-us and daily-reward cards, then Resort rebuilds the
 * follow chain. Scrolling drives a title slide and a cross-fade between the top and bottom
 * last-played controls.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;

public class GameUIHome : MonoBehaviour, UserDataDelegate
{
	public ScrollRect ScrollRect;
	public RectTransform ScrollContent;

	public RectTransform Title;
    public RectTransform CDMain;
    public RectTransform CDContainer;

    public RectTransform Icon;
    public RectTransform FirstElementStick;

	public Text TopLastPlayTitle;
    public Image TopLastPlayButton;

	public ImageCacher CoreIcon;

	public Text BotLastPlayTitle;
    public Image BotLastPlayButton;

	// Models.
	public GameUIPromotion GameUIPromotionModel;
	public GameUIVideoWatch GameUIVideoWatchModel;
	public GameUIAwardToday GameUIAwardTodayModel;
	public GameUIRateUs GameUIRateUsModel;

    public GameUIFBLogin GameUIFBLogin;
    public GameUIFBInvite GameUIFBInvite;
    public GameUIAlbumSlot GameUIAlbumSlotModel;
	public GameUIVipService GameUIUnlockAllModel;

    /// <summary>
    /// List order is the follow-chain order: entry 0 follows FirstElementStick, and every later
    /// entry follows the one before it.
    /// </summary>
    private List<GameObject> SetupElements = new List<GameObject>();

	// Use this for initialization
	void Start ()
	{
        // The stick is visible only in test mode, but it remains the anchor for the first card
        // either way.
        if (Constant.TEST_MODE == false)
        {
            FirstElementStick.gameObject.SetActive(false);
        }
        else
        {
            FirstElementStick.gameObject.SetActive(true);
        }

		Setup();
		// Registration happens after Setup, so events only ever act on an already built card list.
		Singleton<UserDataManager>.Instance.AddDelegate(this);
	}

	void OnDestroy()
	{
		// Skips unregistering when the manager instance is no longer available.
		if(Singleton<UserDataManager>.Instance)
		{
			Singleton<UserDataManager>.Instance.RemoveDelegate(this);
		}
	}
		
	/// <summary>
	/// Only three events remove cards; every other event, and the value argument, are ignored.
	/// </summary>
	public void OnUserDataChanged(UserDataEvent uEvent, object value)
	{
        switch (uEvent)
        {
			case UserDataEvent.USER_DID_BUY_VIP_SERVICE:
			{
				RemoveVipService();
				break;
			}

            case UserDataEvent.USER_DID_RATED:
            {
				RemoveRateUs();
                break;
            }

            case UserDataEvent.USER_DID_RECEIVE_DAILY_REWARD:
            {
                RemoveDailyReward();
                break;
            }

            default:
                break;
		}
	}

	GameObject SetupElement(GameObject targetElement)
	{
        GameObject result = GameObject.Instantiate(targetElement);
        RectTransform resultRectTransform = result.GetComponent<RectTransform>();
        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position.
        resultRectTransform.SetParent(ScrollContent, false);

        if(SetupElements.Count == 0)
        {
            // The first card sits directly under the stick with zero padding; later cards follow
            // the previous card with HOME_ITEM_PADDING. All of them snap into place at once.
            resultRectTransform.gameObject.AddComponent<GameUIFollowItem>().Setup(FirstElementStick, 0, true);
        }
        else
        {
            resultRectTransform.gameObject.AddComponent<GameUIFollowItem>().Setup(SetupElements[SetupElements.Count - 1].GetComponent<RectTransform>(), Constant.HOME_ITEM_PADDING, true); 
        }

        SetupElements.Add(result);
        // Every new card replaces the registered last item, so after Setup the final card added is
        // the one used for the scroll end padding.
        ScrollContent.GetComponent<GameUITransformFixLastItem>().SetLastItem(resultRectTransform, Constant.SCROLL_END_PADDING);

		return result;
	}
        
    public void RemoveVipService()
    {
        GameObject vipServiceCard = null;
        // If several cards match, the loop keeps the last one, and only that card is removed.
        foreach (GameObject element in SetupElements)
        {
            if (element.GetComponent<GameUIVipService>())
            {
                vipServiceCard = element;
            }
        }

        if (vipServiceCard)
        {
            // Removal from the list comes before Destroy, because Destroy is deferred to the end
            // of the frame and the card would otherwise still take part in Resort.
            SetupElements.Remove(vipServiceCard);
            GameObject.Destroy(vipServiceCard);
            
            Resort(false);
        }
    }

	public void RemoveDailyReward()
    {
        GameObject dailyRewardCard = null;
        foreach (GameObject element in SetupElements)
        {
            if (element.GetComponent<GameUIAwardToday>())
            {
                dailyRewardCard = element;
            }
        }

        if (dailyRewardCard)
        {
            SetupElements.Remove(dailyRewardCard);
            GameObject.Destroy(dailyRewardCard);
            
            Resort(false);
        }
    }

    public void RemoveRateUs()
    {
        GameObject rateUsCard = null;
        foreach (GameObject element in SetupElements)
        {
            if (element.GetComponent<GameUIRateUs>())
            {
                rateUsCard = element;
            }
        }

        if (rateUsCard)
        {
            SetupElements.Remove(rateUsCard);
            GameObject.Destroy(rateUsCard);
            
            Resort(false);
        }
    }

    void Resort(bool immediately)
    {
        if (SetupElements.Count == 0)
            return;

        // Sorts by y in descending order, so the top card comes first: y values -100, -400 and
        // -250 become -100, -250, -400.
        SetupElements.Sort((GameObject X, GameObject Y) =>
        {
            return -1 * X.GetComponent<RectTransform>().anchoredPosition.y.CompareTo(Y.GetComponent<RectTransform>().anchoredPosition.y);
        }
        );
        // New sorting.
        
        for (int index = 0; index < SetupElements.Count; index++)
        {
            if (index == 0)
            {
                // The first card always snaps to the stick. The others snap only when immediately
                // is true; otherwise they glide through GameUIFollowItem.Update.
                SetupElements[index].GetComponent<GameUIFollowItem>().Setup(FirstElementStick, 0, true);
            }
            else
            {
                SetupElements[index].GetComponent<GameUIFollowItem>().Setup(SetupElements[index - 1].GetComponent<RectTransform>(), Constant.HOME_ITEM_PADDING, immediately); 
            }
        }
        
        // Re-registers the new bottom card with GameUITransformFixLastItem, since the removed card
        // may have been the last one.
        ScrollContent.GetComponent<GameUITransformFixLastItem>().SetLastItem(SetupElements[SetupElements.Count - 1].GetComponent<RectTransform>(), Constant.SCROLL_END_PADDING);
    }
    
	void Setup()
	{
		// Set last songplayed title.
		string lastSongID = Singleton<UserDataManager>.Instance.User.LastSongID;
		// The last played song's name is found by matching its ID in the song table and is shown
		// on both title texts.
		string lastSongName = Singleton<LCDataManager>.Instance.SongTable.RowList.Find(x => x.SongID == lastSongID).SongName;
		TopLastPlayTitle.text = lastSongName;
		BotLastPlayTitle.text = lastSongName;
        
		// Promotions.
		if(InhouseSDK.Instance.IsUserMode)
		{
			PromotionInfo promotionInfo = InhouseSDK.Instance.SavedPromotionInfo;
			// The promotion card is added only in user mode, and only when saved promotion info
			// exists and is available.
			if(promotionInfo != null && promotionInfo.IsAvailable)
			{
				SetupElement(GameUIPromotionModel.gameObject).GetComponent<GameUIPromotion>().SetupWithPromotionInfo(promotionInfo, false);
			}
		}

        if(!Singleton<UserDataManager>.Instance.DidUserBuyVipService())
        {
			SetupElement(GameUIUnlockAllModel.gameObject);
        }
        
        // Logged-out users get the login card. Logged-in users get the invite card only if they
        // have not invited today, so the two never appear together.
        if (!FBManager.IsLoggedIn())
        {
			SetupElement(this.GameUIFBLogin.gameObject);
        }
        else
        {
			if(!Singleton<UserDataManager>.Instance.DidUserInviteFBFriendsToday())
			{
	            SetupElement(this.GameUIFBInvite.gameObject);
			}
        }

        if(!Singleton<UserDataManager>.Instance.DidUserRated())
        {
			SetupElement(GameUIRateUsModel.gameObject);
        }

		// The video card is always added. Album slots follow the other cards, one per album row in
		// table order.
		SetupElement(GameUIVideoWatchModel.gameObject);

		if(!Singleton<UserDataManager>.Instance.DoesUserReceiveDailyReward())
		{
			SetupElement(GameUIAwardTodayModel.gameObject);
		}

        foreach(AlbumTable.Row albumRow in Singleton<LCDataManager>.Instance.AlbumTable.RowList)
        {
			GameObject result = SetupElement(GameUIAlbumSlotModel.gameObject);
			result.GetComponent<GameUIAlbumSlot>().SetupWithAlbum(albumRow);
		}

		// Fb info.
        if (FBManager.IsLoggedIn())
        {
            FBUser userProfile = FBManager.GetCachedMeInfo();   
            if(userProfile != null)
			{
                Icon.gameObject.SetActive(true);
                CoreIcon.SetURL(userProfile.UserImage, true);
			}
            else
			{
                Icon.gameObject.SetActive(false); 
            }
        }
        else
        {
			Icon.gameObject.SetActive(false);
        }
	}
		
	// Update is called once per frame
	void Update ()
	{
	}

	void UpdateScrollEffect(float percent)
	{
		// percent runs from 0 to 1. Scale moves linearly from 1 to SCROLL_EFFECT_CD_SCALE, so a
		// scale of 0.6 at percent 0.5 gives 0.8, and rotation moves from 0 to
		// SCROLL_EFFECT_CD_ROTATION.
		float _scale = (Constant.SCROLL_EFFECT_CD_SCALE - 1.0f) * percent + 1.0f;
        CDMain.localRotation = Quaternion.Euler(new Vector3(0, 0, Constant.SCROLL_EFFECT_CD_ROTATION * percent));
        CDContainer.localScale = new Vector3(_scale, _scale, 1);

        // Top and bottom controls cross-fade, with alphas summing to 1. Each button needs a child
        // named "Text" for FindChild.
        TopLastPlayTitle.color = new Color(1, 1, 1,  percent);
        TopLastPlayButton.color = new Color(1, 1, 1, percent);
        TopLastPlayButton.transform.FindChild("Text").GetComponent<Text>().color = new Color(1, 1, 1, percent);

        BotLastPlayTitle.color = new Color(1, 1, 1,  1.0f - percent);
        BotLastPlayButton.color = new Color(1, 1, 1, 1.0f - percent);
        BotLastPlayButton.transform.FindChild("Text").GetComponent<Text>().color = new Color(1, 1, 1, 1.0f - percent);
	}

	public void OnScrollviewChanged()
	{
		// Negative content y (pulling down past the top) is treated as zero.
		float _dy = Mathf.Clamp(ScrollContent.localPosition.y, 0, Mathf.Infinity);

		// Move title upward.
		float _titleOffsetY = Mathf.Clamp(-_dy, -Title.rect.height, 0);
		// The title moves up with the content, by at most its own height. With a height of 200,
		// content y 50 gives an offset of -50 and percent 0.25, and content y 300 gives -200 and
		// percent 1.
		Title.anchoredPosition = new Vector2(0, _titleOffsetY);

        // Update Effect.
        float _percentange = Mathf.Abs(_titleOffsetY) / Title.rect.height;
        UpdateScrollEffect(_percentange);
	}

	/// <summary>
	/// Replays the user's last song in play mode.
	/// </summary>
	public void OnPlayClick()
	{
		string songID = Singleton<UserDataManager>.Instance.User.LastSongID;

		Playfield.SONGID = songID;
		Playfield.GAMEMODE = GameMode.PlayMode;

		NFader.DoFade_PlayScene_PlayMode();
	}
}
