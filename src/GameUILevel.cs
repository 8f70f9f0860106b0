/*
 * Shows the user's level, their experience against the amount needed to level up, a proportional
 * bar and a scrolling list of rewards for that level. Start plays the open animation and calls
 * SetupWithLevel with the stored level. SetupWithLevel fills the texts, sizes the bar from widths
 * measured in Awake, and adds one music-reward slot plus one slot per song whose LevelToUnlock
 * equals the level. SetupElement clones the slot template and chains each clone to follow the
 * previous one, with the first following FirstElementStick. It also marks each new clone as
 * ScrollContent's last item.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GameUILevel : MonoBehaviour
{
    public RectTransform FirstElementStick;
    public RectTransform ScrollContent;   
    public GameUILevelSlot LevelSlot;
    public Text UserLevel;
    public Text UserExp;
    public Image ExpBarContainer;
    public Image ExpBarCoreImage;

    /// <summary>
    /// Measured once in Awake, from the container and from the core image's starting width. The bar
    /// is scaled against the first and never drawn narrower than the second.
    /// </summary>
    float MaxExpBarLength;
    float MinExpBarLength;

    /// <summary>
    /// Clones in creation order; the last entry is the anchor the next clone follows.
    /// </summary>
    List<GameObject> SetupElements = new List<GameObject>();

    void Awake()
    {
        MaxExpBarLength = ExpBarContainer.GetComponent<RectTransform>().rect.size.x;
        MinExpBarLength = ExpBarCoreImage.GetComponent<RectTransform>().rect.size.x;
    }

    // Use this for initialization
    void Start()
    {
        // FirstElementStick is visible only in TEST_MODE, but it is the first slot's anchor either
        // way.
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

    void SetupExpBar(float percent)
    {
        // Example: container 400, core 20, Exp 30 of 120 gives 0.25 and width max(20, 100) = 100.
        // At 0.02 the width would be 8, so it is held at 20. Values above 1 are capped at 400.
        percent = Mathf.Clamp(percent, 0.0f, 1.0f);
        ExpBarCoreImage.GetComponent<RectTransform>().sizeDelta = new Vector2(Mathf.Max(MinExpBarLength ,MaxExpBarLength * percent), ExpBarCoreImage.GetComponent<RectTransform>().sizeDelta.y);
    }

    void SetupWithLevel(int level)
    {
        UserLevel.text = level.ToString();
        // The label uses the level parameter, while the bar divides by User.Level; Start passes
        // User.Level, so the two agree.
        UserExp.text = Singleton<UserDataManager>.Instance.User.Exp + "/" + GMath.EXPToLevelUp(level);
        SetupExpBar((float)Singleton<UserDataManager>.Instance.User.Exp/(float)GMath.EXPToLevelUp(Singleton<UserDataManager>.Instance.User.Level));

        // The music slot is created first, so it always attaches to FirstElementStick, and song
        // slots chain after it in table order.
        SetupElement(LevelSlot.gameObject).GetComponent<GameUILevelSlot>().SetupWithAward(LevelAwardType.Music, GMath.MusicByLevelUp(level));

        // If no song unlocks at this level, the list holds only the music slot.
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
        // Passing false keeps the template's local layout values instead of preserving its world
        // position.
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

        // Each call replaces the previous last item, so after SetupWithLevel the most recently
        // added slot is marked.
        ScrollContent.GetComponent<GameUITransformFixLastItem>().SetLastItem(newElementRect, 0);

        return newElement;
    }

    public void Quit()
    {
        StopAllCoroutines();
        GetComponent<AnimateContentPopup>().DoCloseAnim(ContentPopupStyle.UP_DOWN, AnimateContentPopup.DefaultActionTime, () =>
        {
            Destroy(gameObject);
        });
    }

    /// <summary>
    /// Toggles the backdrop between 86% opaque black and fully transparent.
    /// </summary>
    public void SetupBlur(bool blur)
    {
        if (blur)
        {
            GetComponent<Image>().color = new Color(0, 0, 0, 0.86f);
        }
        else
        {
            GetComponent<Image>().color = new Color(0, 0, 0, 0);
        }
    }
}
