/*
 * Builds a level-up popup with the same chained reward-slot list as GameUILevel, but without an
 * experience bar. The current level is recorded in TargetLevel during setup. Quit plays the close
 * animation, and in its callback credits the level's music reward through UserChangeMusic, plays a
 * money sound and destroys the popup. The reward is therefore granted on dismissal, not when the
 * popup opens.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GameUILevelUp : MonoBehaviour
{
    public RectTransform FirstElementStick;
    public RectTransform ScrollContent;   
    public GameUILevelSlot LevelSlot;
    public Text UserLevel;

    /// <summary>
    /// Set in SetupWithLevel and read by Quit to compute the reward. Before Start has run it still
    /// holds the default 0.
    /// </summary>
    int TargetLevel; 

    List<GameObject> SetupElements = new List<GameObject>();

    // Use this for initialization
    void Start()
    {
        // FirstElementStick is visible only in TEST_MODE, but it still anchors the first slot.
        if (!Constant.TEST_MODE)
        {
            FirstElementStick.gameObject.SetActive(false);
        }
        else
        {
            FirstElementStick.gameObject.SetActive(true);
        }

        GetComponent<AnimateContentPopup>().DoOpenAnim(ContentPopupStyle.DOWN_UP, AnimateContentPopup.DefaultActionTime, () => 
        {
            //Animation complete
        });

        SetupWithLevel(Singleton<UserDataManager>.Instance.User.Level);
    }

    // Update is called once per frame
    void Update()
    {
    }

    void SetupWithLevel(int level)
    {
        UserLevel.text = level.ToString();

        // The music slot comes first and attaches to FirstElementStick; song slots then follow in
        // table order.
        SetupElement(LevelSlot.gameObject).GetComponent<GameUILevelSlot>().SetupWithAward(LevelAwardType.Music, GMath.MusicByLevelUp(level));

        TargetLevel = level;

        // A level with no matching songs shows only the music slot.
        List<SongTable.Row> rows = Singleton<LCDataManager>.Instance.SongTable.RowList.FindAll(x=>x.LevelToUnlock == level);
        foreach (SongTable.Row r in rows)
        {
            SetupElement(LevelSlot.gameObject).GetComponent<GameUILevelSlot>().SetupWithAward(LevelAwardType.Song, r.SongName);
        }
    }

    GameObject SetupElement(GameObject targetElement)
    {
        var newElement = Instantiate(targetElement);
        var newElementRect = newElement.GetComponent<RectTransform>();
        // Passing false keeps the template's local layout values instead of its world position.
        newElementRect.SetParent(ScrollContent, false);        
        if (SetupElements.Count == 0)
        {
            newElementRect.gameObject.AddComponent<GameUIFollowItem>().Setup(this.FirstElementStick, 0, true);
        }
        else
        {
            newElementRect.gameObject.AddComponent<GameUIFollowItem>().Setup(SetupElements[SetupElements.Count - 1].GetComponent<RectTransform>(), 0, true);
        }
        SetupElements.Add(newElement);

        // Each new slot replaces the previous one as ScrollContent's last item.
        ScrollContent.GetComponent<GameUITransformFixLastItem>().SetLastItem(newElementRect, 0);
        return newElement;
    }

    public void Quit()
    {
        StopAllCoroutines();
        GetComponent<AnimateContentPopup>().DoCloseAnim(ContentPopupStyle.UP_DOWN, AnimateContentPopup.DefaultActionTime, () =>
        {
            
            // Uses the same GMath.MusicByLevelUp value that the music slot displayed, so the
            // amount granted matches what was shown.
            Singleton<UserDataManager>.Instance.UserChangeMusic(GMath.MusicByLevelUp(TargetLevel));
            Singleton<SoundManager>.Instance.PlaySoundName_Other_Money();
            Destroy(gameObject);
        });
    }
}
