/*
 * Shows today's daily reward, fetched once in Start from UserDataManager, as a type icon and an "x
 * value" label. A click passes that same reward to GameUI.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUIAwardToday : MonoBehaviour {


    private DailyReward targetReward;
    
    public Image AwardType;
    public Text AwardValue;
    
    public Sprite DiamondType;
    public Sprite MusicType;
    public Sprite LifeType;

    void Start ()
    {
        targetReward = Singleton<UserDataManager>.Instance.UserTodayReward ();
        SetupWithReward (targetReward);
    }

    void SetupWithReward (DailyReward reward)
    {
        // A type other than these three keeps the current sprite; the size and the label still
        // update.
        if(reward.code == DailyRewardType.DIAMOND)
        {
            AwardType.sprite = DiamondType;
        }
        else if(reward.code == DailyRewardType.LIFE)
        {
            AwardType.sprite = LifeType;
        }
        else if(reward.code == DailyRewardType.MUSIC)
        {
            AwardType.sprite = MusicType;
        }

        AwardType.SetNativeSize();
        AwardValue.text = "x " + reward.value;
    }

    public void OnAwardClick()
    {
        // Does nothing when no GameUI instance exists.
        if(SingletonMono<GameUI>.Instance)
            SingletonMono<GameUI>.Instance.ReceiveDailyReward(targetReward);
    }
}
