/*
 * Runs the shop popup, where the user trades currencies, earns rewards from video ads and starts
 * diamond purchases. Start registers for user-data events, plays the opening animation and begins
 * polling ad availability once a second to swap the video button with a loading button.
 * Music-priced and diamond-priced purchases check the balance first, then grant the item and
 * deduct the cost. When the balance is too low, they open the matching currency shop on whichever
 * host panel exists. Quit stops the polling and destroys the popup after its closing animation.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

public class GameUIShop : MonoBehaviour, UserDataDelegate
{
    public GameUITopTab TopTab;

    public RectTransform VideoButton;
    public RectTransform LoadingButton;

    void Start()
    {
        Singleton<UserDataManager>.Instance.AddDelegate(this);

        // Plays the opening animation in the DOWN_UP style with an empty completion callback.
        this.GetComponent<AnimateContentPopup>().DoOpenAnim(ContentPopupStyle.DOWN_UP, AnimateContentPopup.DefaultActionTime, () =>
        {
        });

        StartCoroutine(CheckVideoStatus());
    }

    IEnumerator CheckVideoStatus()
    {
        // Stops once the component is destroyed, since Unity's null check then fails; it polls
        // once per second in between.
        while (this !=null && this.gameObject != null)
        {
            // Exactly one of VideoButton and LoadingButton is active after each poll.
            if (InhouseSDK.Instance.IsThereAnyVideoAd())
            {
                VideoButton.gameObject.SetActive(true);
                LoadingButton.gameObject.SetActive(false);
            }
            else
            {
                VideoButton.gameObject.SetActive(false);
                LoadingButton.gameObject.SetActive(true);
            }

            yield return new WaitForSeconds(1f);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        if (Singleton<UserDataManager>.Instance)
            Singleton<UserDataManager>.Instance.RemoveDelegate(this);
    }

    void UpdateValueIfNeed()
    {
    }

    #region UserDataDelegate
    public void OnUserDataChanged(UserDataEvent uEvent, object value)
    {
        switch (uEvent)
        {
            case UserDataEvent.USER_DELEGATE_FIRST_ADD:
                UpdateValueIfNeed();
                break;

            case UserDataEvent.USER_DIAMOND_CHANGED:
                UpdateValueIfNeed();
                break;

            case UserDataEvent.USER_MUSIC_CHANGED:
                UpdateValueIfNeed();
                break;

            case UserDataEvent.USER_LIFE_CHANGED:
                UpdateValueIfNeed();
                break;
        }
    }
    #endregion

    public void Quit()
    {
        // Polling is stopped before the closing animation, and the GameObject is destroyed only in
        // the animation's completion callback.
        StopAllCoroutines();

        this.GetComponent<AnimateContentPopup>().DoCloseAnim(ContentPopupStyle.UP_DOWN, AnimateContentPopup.DefaultActionTime, () =>
        {
            Destroy(gameObject);
        });
    }

    #region Onclicks
    public void GetFreeLifeClick()
    {
        // A reward is given only if an ad is available at click time and the flow reports
        // Finished; any other result grants nothing. This one adds 2 lives.
        if (InhouseSDK.Instance.IsThereAnyVideoAd())
        {
            InhouseSDK.Instance.ShowVideoAdFlow(result =>
            {
                if (result == VideoAdResult.Finished)
                {
                    Singleton<UserDataManager>.Instance.UserChangeLife(2);
                    Singleton<SoundManager>.Instance.PlaySoundName_Other_Life();
                }
            });
        }
    }

    public void GetFreeMusicClick()
    {
        if (InhouseSDK.Instance.IsThereAnyVideoAd())
        {
            // Same flow as GetFreeLifeClick, but it grants 10 music.
            InhouseSDK.Instance.ShowVideoAdFlow(result =>
            {
                if (result == VideoAdResult.Finished)
                {
                    Singleton<UserDataManager>.Instance.UserChangeMusic(10);
                    Singleton<SoundManager>.Instance.PlaySoundName_Other_Money();
                }
            });
        }
    }

    public void GetFreeDiamondClick()
    {
        if (InhouseSDK.Instance.IsThereAnyVideoAd())
        {
            // Same flow, but it grants Constant.DIAMOND_WATCH_VIDEO diamonds.
            InhouseSDK.Instance.ShowVideoAdFlow(result =>
            {
                if (result == VideoAdResult.Finished)
                {
                    Singleton<UserDataManager>.Instance.UserChangeDiamond(Constant.DIAMOND_WATCH_VIDEO);
                    Singleton<SoundManager>.Instance.PlaySoundName_Other_Diamond();
                }
            });
        }
    }

    public void Buy5Life()
    {
        // Costs 220 music, and the check is >=: with 220 the user gets 5 lives and is left with 0
        // music; with 219 nothing changes and the music shop opens. Lives are added before the
        // music is deducted.
        if (Singleton<UserDataManager>.Instance.User.Music >= 220)
        {
            Singleton<UserDataManager>.Instance.UserChangeLife(5);
            Singleton<SoundManager>.Instance.PlaySoundName_Other_Life();
            Singleton<UserDataManager>.Instance.UserChangeMusic(-220);
        }
        else
        {
            // Opens the shop on the first host that exists, checked in this order: GameUI,
            // OverPanel, ChallengeOverPanel. If none exists, nothing happens.
            if (SingletonMono<GameUI>.Instance)
                SingletonMono<GameUI>.Instance.ShowMusicShop(false);
            else if (SingletonMono<OverPanel>.Instance)
                SingletonMono<OverPanel>.Instance.ShowMusicShop(false);
            else if (SingletonMono<ChallengeOverPanel>.Instance)
                SingletonMono<ChallengeOverPanel>.Instance.ShowMusicShop(false);
        }
    }

    public void Buy10Life()
    {
        // Same pattern as Buy5Life: 10 lives for 430 music.
        if (Singleton<UserDataManager>.Instance.User.Music >= 430)
        {
            Singleton<UserDataManager>.Instance.UserChangeLife(10);
            Singleton<SoundManager>.Instance.PlaySoundName_Other_Life();
            Singleton<UserDataManager>.Instance.UserChangeMusic(-430);
        }
        else
        {
            if (SingletonMono<GameUI>.Instance)
                SingletonMono<GameUI>.Instance.ShowMusicShop(false);
            else if (SingletonMono<OverPanel>.Instance)
                SingletonMono<OverPanel>.Instance.ShowMusicShop(false);
            else if (SingletonMono<ChallengeOverPanel>.Instance)
                SingletonMono<ChallengeOverPanel>.Instance.ShowMusicShop(false);
        }
    }

    public void Buy20Life()
    {
        // Same pattern: 20 lives for 850 music.
        if (Singleton<UserDataManager>.Instance.User.Music >= 850)
        {
            Singleton<UserDataManager>.Instance.UserChangeLife(20);
            Singleton<SoundManager>.Instance.PlaySoundName_Other_Life();
            Singleton<UserDataManager>.Instance.UserChangeMusic(-850);
        }
        else
        {
            if (SingletonMono<GameUI>.Instance)
                SingletonMono<GameUI>.Instance.ShowMusicShop(false);
            else if (SingletonMono<OverPanel>.Instance)
                SingletonMono<OverPanel>.Instance.ShowMusicShop(false);
            else if (SingletonMono<ChallengeOverPanel>.Instance)
                SingletonMono<ChallengeOverPanel>.Instance.ShowMusicShop(false);
        }
    }

    public void Buy100Music()
    {
        // Costs 1 diamond for 100 music. When diamonds are short, the diamond shop opens through
        // the same host chain.
        if (Singleton<UserDataManager>.Instance.User.Diamond >= 1)
        {
            Singleton<UserDataManager>.Instance.UserChangeMusic(100);
            Singleton<SoundManager>.Instance.PlaySoundName_Other_Money();
            Singleton<UserDataManager>.Instance.UserChangeDiamond(-1);
        }
        else
        {
            if (SingletonMono<GameUI>.Instance)
                SingletonMono<GameUI>.Instance.ShowDiamondShop(false);
            else if (SingletonMono<OverPanel>.Instance)
                SingletonMono<OverPanel>.Instance.ShowDiamondShop(false);
            else if (SingletonMono<ChallengeOverPanel>.Instance)
                SingletonMono<ChallengeOverPanel>.Instance.ShowDiamondShop(false);
        }
    }

    public void Buy1100Music()
    {
        // Adds 1000 music for 10 diamonds, and requires at least 10.
        if (Singleton<UserDataManager>.Instance.User.Diamond >= 10)
        {
            Singleton<UserDataManager>.Instance.UserChangeMusic(1000);
            Singleton<SoundManager>.Instance.PlaySoundName_Other_Money();
            Singleton<UserDataManager>.Instance.UserChangeDiamond(-10);
        }
        else
        {
            if (SingletonMono<GameUI>.Instance)
                SingletonMono<GameUI>.Instance.ShowDiamondShop(false);
            else if (SingletonMono<OverPanel>.Instance)
                SingletonMono<OverPanel>.Instance.ShowDiamondShop(false);
            else if (SingletonMono<ChallengeOverPanel>.Instance)
                SingletonMono<ChallengeOverPanel>.Instance.ShowDiamondShop(false);
        }
    }

    public void Buy12999Music()
    {
        // Adds 12999 music for 100 diamonds, and requires at least 100.
        if (Singleton<UserDataManager>.Instance.User.Diamond >= 100)
        {
            Singleton<UserDataManager>.Instance.UserChangeMusic(12999);
            Singleton<SoundManager>.Instance.PlaySoundName_Other_Money();
            Singleton<UserDataManager>.Instance.UserChangeDiamond(-100);
        }
        else
        {
            if (SingletonMono<GameUI>.Instance)
                SingletonMono<GameUI>.Instance.ShowDiamondShop(false);
            else if (SingletonMono<OverPanel>.Instance)
                SingletonMono<OverPanel>.Instance.ShowDiamondShop(false);
            else if (SingletonMono<ChallengeOverPanel>.Instance)
                SingletonMono<ChallengeOverPanel>.Instance.ShowDiamondShop(false);
        }
    }

    public void Buy10Diamond()
    {
        // Only starts the store purchase through IAPManager; this class doesn't add the diamonds.
        Singleton<IAPManager>.Instance.BuyProductID(InhouseConstant.IAP_10_DIAMOND);
    }

    public void Buy53Diamond()
    {
        Singleton<IAPManager>.Instance.BuyProductID(InhouseConstant.IAP_53_DIAMOND);
    }

    public void Buy110Diamond()
    {
        Singleton<IAPManager>.Instance.BuyProductID(InhouseConstant.IAP_110_DIAMOND);
    }
    #endregion

    public void SetupBlur(bool blur)
    {
        // With blur, the background becomes black at 0.86 alpha and TopTab is shown; without blur,
        // the background is fully transparent and TopTab is hidden.
        if(blur)
        {
            GetComponent<Image>().color = new Color(0, 0, 0, 0.86f);
            TopTab.gameObject.SetActive(true);
        }
        else
        {
            GetComponent<Image>().color = new Color(0, 0, 0, 0f);
            TopTab.gameObject.SetActive(false);
        }
    }
}
