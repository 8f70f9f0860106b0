/*
 * Renders one row of the song list and handles its buttons. Reload or SetupWithSong stores the
 * song and its one-based position, then matches the user's song and video records by SongID to
 * pick one look: played, unlocked by level, locked by level, or for sale. Each look switches the
 * play, buy, loading, required-level and like controls on or off. The item registers with
 * UserDataManager on Start and rebuilds itself from the song table when an unlock, like or
 * video-watch event names its song. Purchases and likes go through UserDataManager, play starts
 * through static Playfield fields and NFader, and a coroutine started by name polls for a ready ad
 * on video-priced songs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using OneP.InfinityScrollView;




public class GameUIMusicItem : InfinityBaseItem, UserDataDelegate
{
    //Song
    private SongTable.Row TargetSong;
    /// <summary>
    /// One-based position shown in SongID. It stays -1 until a setup call, and OnUserDataChanged
    /// passes it back unchanged when it rebuilds the row.
    /// </summary>
    private int TargetIndex = -1;

    //Id
    public Text SongID;
    public Text SongName;
    public Text SongAuthor;


    //Avatar
    public Image LeftBackground;
    public Sprite LeftImageLightSprite;
    public Sprite LeftImageDarkSprite;
    public Image RightBackground;
    public Color RightImageLightColor = Color.white;
    public Color RightImageDarkColor = Color.white;

    //Play Button
    public Image LevelImage;
    public Sprite LevelLockImage;
    public Sprite LevelStarImage;
    public Sprite LevelCupImage;


    /// <summary>
    /// The star setup reads entries 0 to 2, so this array needs at least three images.
    /// </summary>
    public Image[] Stars;
    public Sprite StarDiamondLightImage;
    public Sprite StarDiamondDarkImage;
    public Sprite StarCubLightImage;
    public Sprite StarCubDarkImage;
    public Button PlayButton;
    //BuyButton
    public Button BuyButton;
    public Image LoadingButton;
    public Image BuyType;
    public Text BuyPrice;
    public Sprite BuyDiamondType;
    public Sprite BuyMusicType;
    public Sprite BuyVideoType;
    //Required
    public Text LevelRequired;
    //Favor
    public Button LikeDislikeButton;

    public Color LikeButtonColor = Color.red;
    public Color DislikeButtonColor = Color.white;

    #region COMMON
    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // Registering lets OnUserDataChanged refresh this row when the user unlocks, likes or
        // watches a video for its song.
        Singleton<UserDataManager>.Instance.AddDelegate(this);
    }

    void OnDestroy()
    {
        // The manager may already be gone during teardown, so removal happens only when its
        // instance still tests true.
        if (Singleton<UserDataManager>.Instance)
        {
            Singleton<UserDataManager>.Instance.RemoveDelegate(this);
        }
    }
    // Update is called once per frame
    void Update()
    {
    }

    #endregion

    #region OVERRIDE_SETUP
    /// <summary>
    /// _index is zero-based. The row is read from GameUIMusic.TargetSongs and numbered _index + 1,
    /// so row 0 displays "1".
    /// </summary>
    public override void Reload(InfinityScrollView _infinity, int _index)
    {
        // An out-of-range index leaves the item's previous content in place.
        if (_index >= 0 && _index < SingletonMono<GameUIMusic>.Instance.TargetSongs.Count)
        {
            SongTable.Row song = SingletonMono<GameUIMusic>.Instance.TargetSongs.ElementAt(_index);
            SetupWithSong(song, _index + 1);
        }
    }
    #endregion

    #region SETUP_FUNCTION
    /// <summary>
    /// Looks the song up by ID in the song table. OnUserDataChanged uses this to rebuild the row
    /// from the table.
    /// </summary>
    public void SetupWithSongID(string songID, int index)
    {
        SongTable.Row song = Singleton<LCDataManager>.Instance.SongTable.RowList.Find(x => { return x.SongID == songID; });
        SetupWithSong(song, index);
    }

    /// <summary>
    /// Negative levels hide all three stars. Levels 0 to 3 light that many diamond stars and darken
    /// the rest. Above 3 the icons switch to cups, and level minus 3, clamped to 0..3, of them are
    /// lit.
    /// </summary>
    void SetupStarWithPlayedLevel(int level)
    {
        if (level < 0)
        {
            for (int index = 0; index < 3; index++)
            {
                Stars[index].enabled = false;
            }
        }
        else
        {
            //Making star visible
            for (int index = 0; index < 3; index++)
            {
                Stars[index].enabled = true;
            }

            int currentPlayedDiamond = 0;
            // Example: level 2 gives two light diamonds and one dark one, level 5 gives two light
            // cups, and level 8 clamps to three light cups. Each sprite change is followed by
            // SetNativeSize so the image takes the new sprite's size.
            if (level <= 3)
            {
                currentPlayedDiamond = level;
                //Diamond
                for (int index = 0; index < 3; index++)
                {
                    if (index < currentPlayedDiamond)
                    {
                        Stars[index].sprite = StarDiamondLightImage;
                        Stars[index].SetNativeSize();
                    }
                    else
                    {
                        Stars[index].sprite = StarDiamondDarkImage;
                        Stars[index].SetNativeSize();
                    }
                }
            }
            else
            {
                //Cub
                currentPlayedDiamond = Mathf.Clamp((level - 3), 0, 3);
                for (int index = 0; index < 3; index++)
                {
                    if (index < currentPlayedDiamond)
                    {
                        Stars[index].sprite = StarCubLightImage;
                        Stars[index].SetNativeSize();
                    }
                    else
                    {
                        Stars[index].sprite = StarCubDarkImage;
                        Stars[index].SetNativeSize();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps a played level to the large badge: negative gives the lock, 0 to 3 a star, above 3 a
    /// cup. This matches the diamond/cup switch in SetupStarWithPlayedLevel.
    /// </summary>
    Sprite LevelSpriteByPlayedLevel(int level)
    {
        if (level < 0)
        {
            return LevelLockImage;
        }
        if (level >= 0 && level <= 3)
        {
            return LevelStarImage;
        }
        if (level > 3)
        {
            return LevelCupImage;
        }
        return null;
    }

    /// <summary>
    /// Colours the like button from whether the user's favourites contain this song's ID. Every
    /// setup branch calls it, including those where the button is hidden.
    /// </summary>
    void SetupFavorFunction()
    {
        User user = Singleton<UserDataManager>.Instance.User;
        if (user.FavouriteSongIDs.Contains(TargetSong.SongID))
        {
            LikeDislikeButton.image.color = LikeButtonColor; //Like
        }
        else
        {
            LikeDislikeButton.image.color = DislikeButtonColor; //Dislike, Normal
        }
    }

    /// <summary>
    /// When LevelToUnlock is above 0, the song is playable once a record exists or the user's level
    /// reaches it; otherwise the row shows the required level. When LevelToUnlock is 0, the song is
    /// playable only with a record; otherwise the row shows the buy button priced in music,
    /// diamonds or videos.
    /// </summary>
    public void SetupWithSong(SongTable.Row song, int index)
    {
        TargetSong = song;
        TargetIndex = index;

        User user = Singleton<UserDataManager>.Instance.User;

        //Check song record
        User.SongRecord record = user.SongRecords.Find(x => { return x.SongID == song.SongID; });
        // A record that isn't found is null, and a null song record selects the locked or for-sale
        // looks below.
        User.VideoRecord videoRecord = user.VideoRecords.Find(x => { return x.SongID == song.SongID; });
        //Setup number index, name, composer
        SongID.text = index.ToString();
        SongName.text = song.SongName;
        SongAuthor.text = song.Author;

        //Only Level <=> Free
        if (song.LevelToUnlock > 0)
        {
            //Check already played?
            if (record != null)
            {
                //Setup Left avatar image
                LeftBackground.sprite = LeftImageLightSprite;
                //Setup Right color
                RightBackground.color = RightImageLightColor;
                //SetupLevel Image and Star
                LevelImage.sprite = LevelSpriteByPlayedLevel(record.PlayedLevel);
                SetupStarWithPlayedLevel(record.PlayedLevel);

                //Play button
                PlayButton.gameObject.SetActive(true);
                //Buy button
                BuyButton.gameObject.SetActive(false);
                LoadingButton.gameObject.SetActive(false);
                //Required button
                LevelRequired.gameObject.SetActive(false);
                //FavorFunction
                LikeDislikeButton.gameObject.SetActive(true);
                SetupFavorFunction();
                // The same item can be set up again for another song, so any ad polling left from
                // an earlier video-priced song is stopped. The string form matches the coroutine
                // started by name.
                StopCoroutine("CheckVideoStatus");
            }

            //Not play yet
            //Check unlock by player level
            else if (song.LevelToUnlock <= user.Level)
            {
                //Setup Left avatar image
                LeftBackground.sprite = LeftImageLightSprite;
                //Setup Right color
                RightBackground.color = RightImageLightColor;
                //SetupLevel Image and Star
                if (record == null)
                {
                    LevelImage.sprite = LevelSpriteByPlayedLevel(-1);
                    SetupStarWithPlayedLevel(-1);
                }
                else
                {
                    LevelImage.sprite = LevelSpriteByPlayedLevel(record.PlayedLevel);
                    SetupStarWithPlayedLevel(record.PlayedLevel);
                }
                //Play button
                PlayButton.gameObject.SetActive(true);
                //Buy button
                BuyButton.gameObject.SetActive(false);
                LoadingButton.gameObject.SetActive(false);
                //Required button
                LevelRequired.gameObject.SetActive(false);
                //FavorFunction
                LikeDislikeButton.gameObject.SetActive(true);
                SetupFavorFunction();
                StopCoroutine("CheckVideoStatus");
            }
            else
            {
                //Setup Left avatar image
                LeftBackground.sprite = LeftImageDarkSprite;
                //Setup Right color
                RightBackground.color = RightImageDarkColor;
                //SetupLevel Image and Star
                LevelImage.sprite = LevelSpriteByPlayedLevel(-1);
                SetupStarWithPlayedLevel(-1);
                //Play button
                PlayButton.gameObject.SetActive(false);
                //Buy button
                BuyButton.gameObject.SetActive(false);
                LoadingButton.gameObject.SetActive(false);
                //Required button
                LevelRequired.gameObject.SetActive(true);
                // The required level goes to the localized text as its single value; for example,
                // LevelToUnlock 10 passes "10".
                LevelRequired.GetComponent<NMultiLanguageUIText>().SetMultiLanguageValues(new string[] { song.LevelToUnlock.ToString() });
                //FavorFunction
                LikeDislikeButton.gameObject.SetActive(false);
                SetupFavorFunction();
                StopCoroutine("CheckVideoStatus");
            }

        }
        else
        {
            //Free
            //Check already played?
            if (record != null)
            {
                //Setup Left avatar image
                LeftBackground.sprite = LeftImageLightSprite;
                //Setup Right color
                RightBackground.color = RightImageLightColor;
                //SetupLevel Image and Star
                LevelImage.sprite = LevelSpriteByPlayedLevel(record.PlayedLevel);
                SetupStarWithPlayedLevel(record.PlayedLevel);
                //Play button
                PlayButton.gameObject.SetActive(true);
                //Buy button
                BuyButton.gameObject.SetActive(false);
                LoadingButton.gameObject.SetActive(false);
                //Required button
                LevelRequired.gameObject.SetActive(false);
                //FavorFunction
                LikeDislikeButton.gameObject.SetActive(true);
                SetupFavorFunction();
                StopCoroutine("CheckVideoStatus");
            }
            else
            {
                //Setup Left avatar image
                LeftBackground.sprite = LeftImageDarkSprite;
                //Setup Right color
                RightBackground.color = RightImageDarkColor;
                //SetupLevel Image and Star
                LevelImage.sprite = LevelSpriteByPlayedLevel(-1);
                SetupStarWithPlayedLevel(-1);
                //Play button
                PlayButton.gameObject.SetActive(false);
                //Buy button
                BuyButton.gameObject.SetActive(true);
                LoadingButton.gameObject.SetActive(false);
                //Required button
                LevelRequired.gameObject.SetActive(false);
                //FavorFunction
                LikeDislikeButton.gameObject.SetActive(false);
                SetupFavorFunction();
                StopCoroutine("CheckVideoStatus");

                // Prices are checked in the order music, diamonds, video, so only the first
                // positive cost is shown. If none is positive, the buy icon and price keep
                // whatever they held before.
                if (song.MusicToUnlock > 0)
                {
                    BuyType.sprite = BuyMusicType;
                    BuyPrice.text = " x " + song.MusicToUnlock;
                }
                else if (song.DiamondToUnlock > 0)
                {
                    BuyType.sprite = BuyDiamondType;
                    BuyPrice.text = " x " + song.DiamondToUnlock;
                }
                else if (song.VideoToUnlock > 0)
                {
                    BuyType.sprite = BuyVideoType;
                    if (videoRecord == null)
                    {
                        // Video pricing shows progress as watched / required, so VideoCount 1 of 3
                        // reads " 1 / 3". A missing video record counts as 0.
                        BuyPrice.text = " 0 / " + song.VideoToUnlock;
                    }
                    else
                    {
                        BuyPrice.text = " " + videoRecord.VideoCount + " / " + song.VideoToUnlock;
                    }
                    // While this runs, the buy button is visible only when an ad is ready.
                    StartCoroutine("CheckVideoStatus");
                }

                BuyType.SetNativeSize();
            }

        }

        // Resizes the badge to whichever sprite the chosen branch set.
        LevelImage.SetNativeSize();
    }


    /// <summary>
    /// Once a second, shows the buy button when InhouseSDK reports a video ad and the loading image
    /// otherwise, overriding the visibility set in SetupWithSong. It keeps running until it is
    /// stopped by name or the object is destroyed.
    /// </summary>
    IEnumerator CheckVideoStatus()
    {
        while (this != null && gameObject != null)
        {
            if (InhouseSDK.Instance.IsThereAnyVideoAd())
            {
                BuyButton.gameObject.SetActive(true);
                LoadingButton.gameObject.SetActive(false);
            }
            else
            {
                BuyButton.gameObject.SetActive(false);
                LoadingButton.gameObject.SetActive(true);
            }
            yield return new WaitForSeconds(1.0f);
        }
    }
    #endregion

    #region USER_DELEGATE
    /// <summary>
    /// For these three events the value is cast to a string song ID, so they must carry one. Events
    /// for other songs, or events arriving before any setup, are ignored.
    /// </summary>
    public void OnUserDataChanged(UserDataEvent uEvent, object value)
    {
        if (TargetSong == null) return;
        if (uEvent == UserDataEvent.USER_UNLOCK_SONG || uEvent == UserDataEvent.USER_LIKE_OR_UNLIKE_SONG || uEvent == UserDataEvent.USER_WATCH_VIDEO_TO_UNLOCK_SONG)
        {
            string songID = (string)value;
            if (songID == TargetSong.SongID)
            {
                Debug.Log("Update Song Item - User Data Changed");
                // Rebuilding from the table shows the new unlock, like state or video count and
                // keeps the displayed number.
                SetupWithSongID(songID, TargetIndex);
            }
        }
    }
    #endregion

    #region BUTTON_CLICK
    /// <summary>
    /// Starts the song only if the user has at least LIFE_COST_PER_SONG lives. Otherwise it opens
    /// the life shop when GameUI exists.
    /// </summary>
    public void OnPlayClick()
    {
        if (Singleton<UserDataManager>.Instance.User.Life >= Constant.LIFE_COST_PER_SONG)
        {
            Singleton<UserDataManager>.Instance.UserUseLife(Constant.LIFE_COST_PER_SONG);
            Singleton<SoundManager>.Instance.PlaySoundName_Other_Life();

            // The play scene reads these static fields, so they are set before the fade starts.
            Playfield.SONGID = TargetSong.SongID;
            Playfield.GAMEMODE = GameMode.PlayMode;
            NFader.DoFade_PlayScene_PlayMode();

        }
        else if (SingletonMono<GameUI>.Instance)
        {
            SingletonMono<GameUI>.Instance.ShowLifeShop(true);
        }
    }

    /// <summary>
    /// Follows the same music, diamond, video priority as the price display, so the charge matches
    /// what the row shows. A short balance opens the matching shop, and with no ad ready a video
    /// click does nothing.
    /// </summary>
    public void OnBuyClick()
    {
        if (TargetSong.MusicToUnlock > 0)
        {
            //Unlock with Music
            if (Singleton<UserDataManager>.Instance.User.Music >= TargetSong.MusicToUnlock)
            {
                // The song is unlocked first, then the music price is deducted by passing its
                // negative.
                Singleton<UserDataManager>.Instance.UserUnlockSong(TargetSong.SongID);
                Singleton<SoundManager>.Instance.PlaySoundName_Other_card_click();
                Singleton<UserDataManager>.Instance.UserChangeMusic(-TargetSong.MusicToUnlock);
            }
            else if (SingletonMono<GameUI>.Instance)
            {
                SingletonMono<GameUI>.Instance.ShowMusicShop(true);
            }
        }
        else if (TargetSong.DiamondToUnlock > 0)
        {
            //Unlock with Diamond
            if (Singleton<UserDataManager>.Instance.User.Diamond >= TargetSong.DiamondToUnlock)
            {
                Singleton<UserDataManager>.Instance.UserUnlockSong(TargetSong.SongID);
                Singleton<SoundManager>.Instance.PlaySoundName_Other_card_click();
                Singleton<UserDataManager>.Instance.UserChangeDiamond(-TargetSong.DiamondToUnlock);
            }
            else if (SingletonMono<GameUI>.Instance)
            {
                SingletonMono<GameUI>.Instance.ShowDiamondShop(true);
            }
        }
        else if (TargetSong.VideoToUnlock > 0)
        {
            //Unlock with Video
            if (InhouseSDK.Instance.IsThereAnyVideoAd())
            {
                InhouseSDK.Instance.ShowVideoAdFlow((VideoAdResult result) =>
                {
                    // Only a fully finished video counts toward the unlock; any other result
                    // changes nothing.
                    if (result == VideoAdResult.Finished)
                    {
                        Singleton<UserDataManager>.Instance.UserWatchVideoToUnlockSong(TargetSong.SongID);
                        Singleton<SoundManager>.Instance.PlaySoundName_Other_card_click();
                    }
                });
            }
        }
    }

    /// <summary>
    /// Toggles the favourite. The button colour isn't set here; it changes when OnUserDataChanged
    /// receives the like event for this song.
    /// </summary>
    public void OnFavorClick()
    {
        if (!Singleton<UserDataManager>.Instance.User.FavouriteSongIDs.Contains(TargetSong.SongID))
        {
            Singleton<UserDataManager>.Instance.UserLikeSong(TargetSong.SongID);
        }
        else
        {
            Singleton<UserDataManager>.Instance.UserDislikeSong(TargetSong.SongID);
        }
    }

    public void OnListenClick()
    {
        if (SingletonMono<GameUI>.Instance)
        {
            // Listening is handed to GameUI by song ID and is skipped when GameUI is absent.
            SingletonMono<GameUI>.Instance.UserListenSong(TargetSong.SongID);
        }
    }
    #endregion
}
