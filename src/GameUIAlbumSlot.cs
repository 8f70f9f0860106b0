/*
 * Shows one album as a row that expands and collapses. SetupWithAlbum fills the header texts and
 * theme sprite and stores the album's song IDs; the action button toggles between Expand and
 * Collapse. Expand grows the slot to fit one item per song, creates a GameUIMusicItem for each ID
 * and tweens each from the header into a stacked position. Collapse tweens the children back
 * toward the header and then destroys them. Both first kill this slot's running tweens by ID. Both
 * tell the GameUITransformFixLastItem components on the slot and on its child container which rect
 * is now last.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class GameUIAlbumSlot : MonoBehaviour
{
    private bool Expanded = false;

    /// <summary>
    /// Header rect, found by child name in Awake; item positions and heights are measured from it.
    /// </summary>
    private RectTransform ParentNode;
    private List<string> SubSongIDs = new List<string>();

    private static string ALBUM_SLOT_NAME = "AlbumSlot";

    public RectTransform ChildContainer;

    public GameUIMusicItem ItemPrototype;

    public Button ActionButton;
    public Image ActionImage;
    public Text SongCount;
    public Text SongName;
    public Text SongDetail;
    public Image ThemeImage;

    public Sprite ExpandSprite;
    public Sprite CollapseSprite;

    public Sprite AlbumAnimal;
    public Sprite AlbumBeethoven;
    public Sprite AlbumChopin;
    public Sprite AlbumChristmas;
    public Sprite AlbumCrazy;
    public Sprite AlbumDe;
    public Sprite AlbumFolk;
    public Sprite AlbumHalloween;
    public Sprite AlbumMagic;
    public Sprite AlbumMoon;
    public Sprite AlbumMozart;
    public Sprite AlbumMusicInMemory;
    public Sprite AlbumNaturalScenery;
    public Sprite AlbumRemix;
    public Sprite AlbumRose;
    public Sprite AlbumSpring;
    public Sprite AlbumTimeCorner;
    public Sprite AlbumValentine;
    public Sprite AlbumWaltz;
    public Sprite AlbumWorldSelection;

    /// <summary>
    /// Maps an album theme key to its sprite; an unknown key returns null, which leaves ThemeImage
    /// with no sprite.
    /// </summary>
    private Sprite CardSpriteByName (string name)
    {
        if(name == "album_animal")
            return AlbumAnimal;
        if(name == "album_beethoven")
            return AlbumBeethoven;
        if(name == "album_chopin")
            return AlbumChopin;
        if(name == "album_christmas")
            return AlbumChristmas;
        if(name == "album_crazy")
            return AlbumCrazy;
        if(name == "album_de")
            return AlbumDe;
        if(name == "album_folk")
            return AlbumFolk;
        if(name == "album_halloween")
            return AlbumHalloween;
        if(name == "album_magic")
            return AlbumMagic;
        if(name == "album_moon")
            return AlbumMoon;
        if(name == "album_mozart")
            return AlbumMozart;
        if(name == "album_musicinmemory")
            return AlbumMusicInMemory;
        if(name == "album_naturalscenery")
            return AlbumNaturalScenery;
        if(name == "album_remix")
            return AlbumRemix;
        if(name == "album_rose")
            return AlbumRose;
        if(name == "album_spring")
            return AlbumSpring;
        if(name == "album_timecorner")
            return AlbumTimeCorner;
        if(name == "album_valentine")
            return AlbumValentine;
        if(name == "album_waltz")
            return AlbumWaltz;
        if(name == "album_worldselection")
            return AlbumWorldSelection;

        return null;
    }

    /// <summary>
    /// Re-binds the button on every change so that it holds one listener doing the opposite of the
    /// current state, and swaps the icon to match.
    /// </summary>
    void UpdateActionStat ()
    {
        if (Expanded)
        {
            ActionImage.sprite = CollapseSprite;

            // RemoveAllListeners clears listeners added from code, so repeated toggles do not
            // stack callbacks.
            ActionButton.onClick.RemoveAllListeners();
            ActionButton.onClick.AddListener(() => {
                Collapse();

                Singleton<SoundManager>.Instance.PlayRandomPianoSound();
            });
        }
        else
        {
            ActionImage.sprite = ExpandSprite;
            ActionButton.onClick.RemoveAllListeners();
            ActionButton.onClick.AddListener(() => {
                Expand ();

                Singleton<SoundManager>.Instance.PlayRandomPianoSound();
            });
        }
    }

    void Expand ()
    {
        // Kills the tweens whose ID is this slot and completes them first (true), so a running
        // collapse fires its cleanup before new items are made.
        DOTween.Kill(this, true);

        Expanded = true;

        UpdateActionStat ();

        // New height is the header height plus, per song, item height plus padding; for example,
        // header 100, item 80, padding 10 and 3 songs give 100 + 3 × 90 = 370.
        GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, ParentNode.sizeDelta.y + SubSongIDs.Count * (ItemPrototype.GetComponent<RectTransform>().sizeDelta.y + Constant.ITEM_SUB_PADDING));

        var lastRect = ParentNode;
        var localEndPosition = ParentNode.anchoredPosition;
        // 1-based position passed to each item.
        int lastIndex = 1;
        foreach(var songID in SubSongIDs)
        {
            // Each target sits one previous-rect height plus padding below the previous target,
            // with x at 0. The first step uses the header's height, later steps an item's height.
            localEndPosition = new Vector2(0, localEndPosition.y - lastRect.sizeDelta.y - Constant.ITEM_SUB_PADDING);

            var instance = Instantiate<GameUIMusicItem>(ItemPrototype);
            instance.transform.SetParent(ChildContainer.transform, false);

            // Items start at the header's position and tween to their targets, so they slide out
            // from the header.
            instance.GetComponent<RectTransform>().anchoredPosition = ParentNode.anchoredPosition;

            instance.GetComponent<RectTransform>().DOLocalMove(localEndPosition, Constant.EXPAND_COLLAPSE_ITEM_SPEED, false).SetId(this);

            instance.SetupWithSongID(songID, lastIndex);
            lastIndex ++;

            lastRect = instance.GetComponent<RectTransform>();
        }

        // With no songs, lastRect is still the header, so the header becomes the last item.
        GetComponent<GameUITransformFixLastItem>().SetLastItem(lastRect);
        ChildContainer.GetComponent<GameUITransformFixLastItem>().SetLastItem(lastRect);
    }

    void Collapse ()
    {
        DOTween.Kill(this, true);

        Expanded = false;

        UpdateActionStat ();

        // Target is the header position moved down by the header height minus the item height, the
        // same point for every child.
        var localEndPosition = ParentNode.anchoredPosition + Vector2.down * (ParentNode.rect.height - ItemPrototype.GetComponent<RectTransform>().rect.height);

        foreach (Transform child in ChildContainer.transform) 
        {
            child.GetComponent<RectTransform>().DOLocalMove(localEndPosition, Constant.EXPAND_COLLAPSE_ITEM_SPEED, false).SetId(this)
                .OnComplete(() => {

                    // The callback runs once per child tween; the childCount check skips cleanup
                    // once the container is empty. Cleanup destroys every child and makes the
                    // header the last item again.
                    if(ChildContainer.childCount > 0)
                    {
                        foreach(Transform ch in ChildContainer.transform)
                        {
                            Destroy(ch.gameObject);
                        }
                        
                        GetComponent<GameUITransformFixLastItem>().SetLastItem(ParentNode);
                        ChildContainer.GetComponent<GameUITransformFixLastItem>().SetLastItem(ParentNode);
                    }    

                });
        }
    }

    void Awake ()
    {
        // The prefab needs a direct child named AlbumSlot; collapsing here sets the collapsed
        // state and binds the button before any setup.
        ParentNode = transform.FindChild (ALBUM_SLOT_NAME).GetComponent<RectTransform>();
        Collapse();
    }

    public void SetupWithAlbum (AlbumTable.Row albumRow)
    {
        // Replaces the stored song list rather than appending to it; items that are already
        // expanded are not rebuilt.
        SubSongIDs.Clear();
        SubSongIDs.AddRange(albumRow.AlbumSongs);

        // The count goes in as a value for the localized count text, while the name and detail go
        // in as localization keys.
        SongCount.GetComponent<NMultiLanguageUIText>().SetMultiLanguageValues(new string[]{SubSongIDs.Count.ToString()});
        SongName.GetComponent<NMultiLanguageUIText>().SetMultiLanguageKey(albumRow.AlbumName);
        SongDetail.GetComponent<NMultiLanguageUIText>().SetMultiLanguageKey(albumRow.AlbumDetail);
        ThemeImage.sprite = CardSpriteByName(albumRow.AlbumTheme);
    }

    void Start ()
    {
        // Binds the button again for the current state, which is collapsed unless Expand ran in
        // between.
        UpdateActionStat ();
    }

    void Update ()
    {

    }
}
