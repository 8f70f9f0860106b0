// The menu scene: home, music, hall and settings tabs, shops, level panels, top bar, through their handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// There is no Dispose, so the constructor alone resets the shared state: a test here begins logged
/// out, in English and unmuted, with a fresh user and the static tab indexes at 0.
/// </summary>
public class MenuTests
{
    readonly User user;
    readonly UserDataManager udm;

    public MenuTests()
    {
        Harness.Init();
        PlayerPrefs.SetInt("FIRST_TIME_PLAY", 1);
        udm = Singleton<UserDataManager>.Instance;
        user = Harness.FreshUser();
        FBManager.Logout();
        Singleton<NLANG>.Instance.SwitchLanguageTo(NLanguage.EN);
        if (Singleton<SoundManager>.Instance.SoundMuted) Singleton<SoundManager>.Instance.Unmute();
        GameUI.LastSessionIndex = GameUIMusic.LastSessionIndex = 0;
    }

    /// <summary>
    /// This loads the menu, opens a tab and runs the extra commands in one Play.Run, so the
    /// returned lines cover them all; the tests use tab 0 for home, 1 for music, 2 for the hall and
    /// 3 for settings.
    /// </summary>
    static List<string> Menu(int tab, params string[] then) =>
        Play.Run(new[] { "load GameUIScene", "wait 0.1", "click GameUI.OnTabClick " + tab, "wait 0.1" }.Concat(then).ToArray());

    /// <summary>
    /// This returns every loaded object of T, as FindObjectsOfType gives them.
    /// </summary>
    static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();
    /// <summary>
    /// This returns the song names of every music row, in the order the search returns them.
    /// </summary>
    static string[] Rows() => All<GameUIMusicItem>().Select(i => i.SongName.text).ToArray();
    /// <summary>
    /// Single throws unless exactly one row has the name.
    /// </summary>
    static GameUIMusicItem Row(string name) => All<GameUIMusicItem>().Single(i => i.SongName.text == name);
    /// <summary>
    /// A popup is found by its prefab name plus "(Clone)", the name Unity gives an instantiated
    /// copy; the result is null when there is none and an exception is thrown when there are two.
    /// </summary>
    static T Popup<T>(string prefab) where T : Component => All<T>().SingleOrDefault(p => p.name == prefab + "(Clone)");
    /// <summary>
    /// This walks each object's parent chain up to root, so root itself and everything nested under
    /// it at any depth count.
    /// </summary>
    static T[] Under<T>(Component root) where T : Component =>
        All<T>().Where(x => { for (var t = x.transform; t != null; t = t.parent) if (t == root.transform) return true; return false; }).ToArray();
    /// <summary>
    /// activeSelf is the object's own flag; a check that also needs its parents active uses
    /// activeInHierarchy, as the buy test does.
    /// </summary>
    static bool On(Component c) => c.gameObject.activeSelf;
    /// <summary>
    /// This returns the names of the home cards with the clone suffix removed.
    /// </summary>
    static string[] Cards(GameUIHome home) => Under<GameUIFollowItem>(home.ScrollContent).Select(c => c.name.Replace("(Clone)", "")).ToArray();

    [Fact]
    public void HomeTabStacksCardsOpensAlbumsAndPlaysTheLastSong()
    {
        // The last played song, 229, titles the play card as Minuet in G.
        user.LastSongID = "229";
        Play.Run("load GameUIScene", "wait 0.5");
        var home = Play.Find<GameUIHome>();
        Assert.Equal("Minuet in G", home.TopLastPlayTitle.text);
        // This is the card order for a fresh, logged-out player, ending with three album slots.
        Assert.Equal(new[] { "GameUIPromotionModel", "GameUIUnlockAllModel", "GameUIFBLogin", "GameUIRateUsModel", "GameUIVideoWatchModel",
            "GameUIAwardTodayModel", "GameUIAlbumSlotModel", "GameUIAlbumSlotModel", "GameUIAlbumSlotModel" }, Cards(home));
        var ys = Under<GameUIFollowItem>(home.ScrollContent).Select(c => c.transform.position.y).ToArray();
        // Each card sits 160 plus HOME_ITEM_PADDING below the one before it, checked to one
        // decimal place. Skip(1).Zip pairs each card with its predecessor, so with a padding of
        // 10, a card at y 500 puts the next one at 330.
        Assert.All(ys.Skip(1).Zip(ys), p => Assert.Equal(p.Second - 160 - Constant.HOME_ITEM_PADDING, p.First, 1));

        // Buying the VIP service drops the unlock-all card; after a second the login card has
        // taken that card's old height, ys[1].
        udm.UserBuyVipService();                        // its card goes, the next moves up
        Play.Run("wait 1");
        Assert.DoesNotContain("GameUIUnlockAllModel", Cards(home));
        Assert.Equal(ys[1], All<GameUIFBLogin>().Single().transform.position.y, 1);

        var album = All<GameUIAlbumSlot>().Single(a => a.SongName.text == "First Steps");
        // First Steps has three songs.
        Assert.Equal("3 songs", album.SongCount.text);
        Play.Run("click ActionButton#3", "wait 1");     // the third album card's button
        var items = Under<GameUIMusicItem>(album.ChildContainer);
        // Opened, the album lists its songs below it, each lower on screen than the one before,
        // and its button shows the collapse sprite; a second click empties the container.
        Assert.Equal(new[] { "Bluestone Alley", "Ode to Joy", "Twinkle Little Star" }, items.Select(i => i.SongName.text));
        Assert.Equal(items.Select(i => i.transform.position.y).OrderByDescending(y => y), items.Select(i => i.transform.position.y));
        Assert.Equal("CollapseSprite", album.ActionImage.sprite.name);
        Play.Run("click ActionButton#3", "wait 1");
        Assert.Equal(0, album.ChildContainer.childCount);

        // The home play button starts the last played song in play mode.
        Play.Run("click GameUIHome.OnPlayClick", "wait 1.5");
        Assert.Equal(("229", GameMode.PlayMode), (Playfield.SONGID, Playfield.GAMEMODE));
        Assert.NotNull(Play.Find<Playfield_PlayMode>());
        Assert.Equal(Constant.USER_DEFAULT_LIFE, user.Life);   // this button takes no life
    }

    [Fact]
    public void MusicTabListsLikesListensAndPlays()
    {
        // A record for song 232 makes Jingle Bells a played song.
        user.SongRecords.Add(new User.SongRecord { SongID = "232" });
        Menu(1);
        Assert.Equal(new[] { "Bluestone Alley", "Ode to Joy", "Minuet in G" }, Rows());
        var tabs = Play.Find<GameUIMusicTab>();
        // The selected tab button takes the light sprite, and the others take the dark one.
        Play.Run("click GameUIMusicTab.OnTabClick 1");
        Assert.Equal(new[] { "Jingle Bells", "Frere Jacques", "Twinkle Little Star" }, Rows());   // played first, then by name
        Assert.Equal(new[] { "DarkSprite", "LightSprite", "DarkSprite" }, tabs.Buttons.Select(b => b.GetComponent<Image>().sprite.name));

        // OnFavorClick toggles the song in FavouriteSongIDs and colours the like button; tab 2
        // lists only favourites.
        Row("Jingle Bells").OnFavorClick();
        Assert.Equal(new[] { "232" }, user.FavouriteSongIDs);
        Assert.Equal(Row("Jingle Bells").LikeButtonColor, Row("Jingle Bells").LikeDislikeButton.image.color);
        Play.Run("click GameUIMusicTab.OnTabClick 2");
        Assert.Equal(new[] { "Jingle Bells" }, Rows());
        Row("Jingle Bells").OnFavorClick();
        Assert.Empty(user.FavouriteSongIDs);

        // OnListenClick is called directly, not through Play.Run, so the printed line is read from
        // Harness.Lines, which still holds what was printed since the last run cleared it.
        Row("Jingle Bells").OnListenClick();
        Assert.NotNull(Popup<SongPlayerPanel>("PlayerPanel"));
        Assert.Contains(Harness.Lines, l => l.EndsWith("User play song: Jingle Bells"));

        Play.Run("click GameUIMusicTab.OnTabClick 0");
        // Playing from the music tab takes one life, unlike the home play button; Bluestone Alley
        // is song 227.
        Row("Bluestone Alley").OnPlayClick();
        Play.Run("wait 1.5");
        Assert.Equal(Constant.USER_DEFAULT_LIFE - 1, user.Life);
        Assert.Equal(("227", GameMode.PlayMode), (Playfield.SONGID, Playfield.GAMEMODE));
        Assert.NotNull(Play.Find<Playfield_PlayMode>());
    }

    [Fact]
    public void MusicItemsBuyWithMusicDiamondsAndVideos()
    {
        // 150 music and 3 diamonds are enough for the 120-music song and the 3-diamond song.
        user.Music = 150;
        user.Diamond = 3;
        Menu(1, "click GameUIMusicTab.OnTabClick 1", "wait 1.1");
        // The row is clicked through Play.Run by its 1-based position, GameUIMusicItem#n, taken
        // from Rows(); 150 music less the price of 120 leaves 30.
        Play.Run("click GameUIMusicItem#" + (Array.IndexOf(Rows(), "Twinkle Little Star") + 1) + ".OnBuyClick");
        Assert.Equal(30, user.Music);
        var bought = Row("Twinkle Little Star");
        Assert.True(On(bought.PlayButton) && !On(bought.BuyButton));
        Assert.False(bought.BuyType.gameObject.activeInHierarchy || bought.BuyPrice.gameObject.activeInHierarchy);   // the price goes too

        // The diamond song spends all 3 diamonds and adds a record for song 231.
        Row("Frere Jacques").OnBuyClick();
        Assert.Equal(0, user.Diamond);
        Assert.Contains(user.SongRecords, r => r.SongID == "231");

        var video = Row("Jingle Bells");
        Assert.True(On(video.BuyButton) && !On(video.LoadingButton));
        // A video song needs two views: the first shows 1 / 2 and keeps the song locked, and the
        // second unlocks it and stores a video count of 2 for song 232.
        video.OnBuyClick();
        Assert.Equal(" 1 / 2", video.BuyPrice.text);
        Assert.False(On(video.PlayButton));
        video.OnBuyClick();
        Assert.True(On(video.PlayButton) && !On(video.BuyButton));
        Assert.Equal(2, user.VideoRecords.Single(v => v.SongID == "232").VideoCount);
    }

    [Fact]
    public void MusicItemShowsOwnedLevelLockedAndPricedStates()
    {
        // Song 227, played to level 2, shows two of three diamond stars lit; song 229, at level 5,
        // shows two of three cup stars lit.
        user.SongRecords.Add(new User.SongRecord { SongID = "227", PlayedLevel = 2 });
        user.SongRecords.Add(new User.SongRecord { SongID = "229", PlayedLevel = 5 });   // a record wins over the level gate
        user.VideoRecords.Add(new User.VideoRecord { SongID = "232", VideoCount = 1 });
        Menu(1, "wait 1.1");
        // Each star is given as its sprite name, or "-" when the star is hidden.
        string Stars(GameUIMusicItem i) => string.Join(",", i.Stars.Select(s => s.enabled ? s.sprite.name : "-"));
        var (played, locked, crowned) = (Row("Bluestone Alley"), Row("Ode to Joy"), Row("Minuet in G"));
        Assert.Equal(("LevelStarImage", "StarDiamondLightImage,StarDiamondLightImage,StarDiamondDarkImage"), (played.LevelImage.sprite.name, Stars(played)));
        Assert.Equal(("LevelCupImage", "StarCubLightImage,StarCubLightImage,StarCubDarkImage"), (crowned.LevelImage.sprite.name, Stars(crowned)));
        Assert.True(On(crowned.PlayButton) && On(crowned.LikeDislikeButton) && !On(crowned.LevelRequired));
        // Ode to Joy has no record and the fresh player's level is below its gate, so it shows the
        // lock, no stars, the dark background and only the level notice.
        Assert.Equal(("LevelLockImage", "-,-,-", "LeftImageDarkSprite"), (locked.LevelImage.sprite.name, Stars(locked), locked.LeftBackground.sprite.name));
        Assert.True(!On(locked.PlayButton) && !On(locked.BuyButton) && !On(locked.LikeDislikeButton) && On(locked.LevelRequired));
        Assert.Equal("Level 2 required", locked.LevelRequired.text);

        Play.Run("click GameUIMusicTab.OnTabClick 1", "wait 0.1");
        // Priced rows show their currency and price: 120 music, 3 diamonds, and, for the video
        // song, the one recorded view of two.
        Assert.Equal(new[] { ("BuyMusicType", " x 120"), ("BuyDiamondType", " x 3"), ("BuyVideoType", " 1 / 2") },
            new[] { "Twinkle Little Star", "Frere Jacques", "Jingle Bells" }.Select(n => (Row(n).BuyType.sprite.name, Row(n).BuyPrice.text)));
        Assert.All(All<GameUIMusicItem>(), i => Assert.True(!On(i.PlayButton) && On(i.BuyButton) && !On(i.LikeDislikeButton)));

        user.Life = 0;                                  // short of lives or music: the shops open, nothing is taken
        Row("Twinkle Little Star").OnBuyClick();
        // Play.Find returns one of the rows, and its play handler, called directly with no lives,
        // opens the life shop; the records stay at the two set above.
        Play.Find<GameUIMusicItem>().OnPlayClick();
        Play.Run("wait 0.5");
        Assert.NotNull(Popup<GameUIShop>("ShopMusicPanel"));
        Assert.NotNull(Popup<GameUIShop>("ShopLifePanel"));
        Assert.Equal((0, 0, 2), (user.Life, user.Music, user.SongRecords.Count));
    }

    [Fact]
    public void HallTabGatesByLevelShowsRecordsAndLiveCountsAndPaysWithLives()
    {
        // Level 4 opens beginner, skilled and battles but not master, which needs level 6.
        user.Level = 4;
        user.BestSkilledChallenge = 12.5f;
        // The seed is set in a run of its own, before Menu loads the scene.
        Play.Run("seed 5");
        Menu(2);
        var hall = Play.Find<GameUIHall>();
        Assert.True(On(hall.BeginnerAction) && On(hall.SkillerAction) && On(hall.OLButton));
        Assert.True(!On(hall.MasterAction) && On(hall.MasterWarning) && !On(hall.SkillerWarning));
        Assert.Equal("Unlocks at level 6", hall.MasterWarning.text);
        Assert.Equal(("SkilledAvailSprite", "MasteredNullSprite"), (hall.SkilledMedal.sprite.name, hall.MasteredMedal.sprite.name));
        // The costs are in lives: 2 for beginner, 3 for skilled and 4 for master.
        Assert.Equal(("x 2", "x 3", "x 4"), (hall.BeginnerCost.text, hall.SkilledCost.text, hall.MasterCost.text));
        // Records show three decimals, so a best of 12.5 reads 12.500.
        Assert.Equal(("World record: 12.500", "Your best: 12.500", "World record: 9.125", "Your best: 0.000"),
            (hall.SkilledWorldText.text, hall.SkilledYourText.text, hall.BeginnerWorldText.text, hall.BeginnerYourText.text));
        // The live player counts are read from the texts; each starts in its band, and after a
        // second they change, the beginner count by less than 80 either way.
        int[] Live() => new[] { hall.BeginnerUser, hall.SkilledUser, hall.MasterUser }.Select(t => int.Parse(t.text)).ToArray();
        var live = Live();
        Assert.InRange(live[0], 2000, 2499);
        Assert.InRange(live[1], 1000, 1799);
        Assert.InRange(live[2], 200, 599);
        Play.Run("wait 1.1");
        Assert.NotEqual(live, Live());
        Assert.InRange(Live()[0] - live[0], -80, 79);

        // Entering skilled costs its 3 lives and loads challenge song 902 in skilled mode.
        Play.Run("click GameUIHall.OnSkilledClick", "wait 1.5");
        Assert.Equal(Constant.USER_DEFAULT_LIFE - 3, user.Life);
        Assert.Equal(("902", GameMode.SkilledMode), (Playfield.SONGID, Playfield.GAMEMODE));
        Assert.NotNull(Play.Find<Playfield_ChallengeMode>());
    }

    [Fact]
    public void HallShortOfLivesOrDiamondsOpensShops()
    {
        // With one life and one diamond at level 1, beginner and battles are locked, with their
        // notices shown.
        user.Life = 1;
        user.Diamond = 1;
        // The handlers run even though their buttons are hidden: short of lives, the beginner
        // click opens the life shop, and short of diamonds, the battle click opens the diamond
        // shop.
        Menu(2, "click GameUIHall.OnBeginnerClick", "click GameUIHall.OnOLBattleClick", "wait 0.1");
        var hall = Play.Find<GameUIHall>();
        Assert.True(!On(hall.BeginnerAction) && !On(hall.OLButton) && !On(hall.SkillerAction));
        Assert.Equal(("Unlocks at level 2", "Battles open at level 2"), (hall.BeginnerWarning.text, hall.OLWanring.text));
        Assert.NotNull(Popup<GameUIShop>("ShopLifePanel"));
        Assert.NotNull(Popup<GameUIShop>("ShopDiamondPanel"));
        Assert.Null(Play.Find<GameUIOLRoom>());
        // Two diamonds are enough for the battle room to open.
        user.Diamond = 2;
        Play.Run("click GameUIHall.OnOLBattleClick", "wait 0.1");
        Assert.NotNull(Play.Find<GameUIOLRoom>());
        Assert.Equal((1, 2), (user.Life, user.Diamond));   // entering the room charges nothing
    }

    [Fact]
    public void SettingsSoundLinksLanguageRestoreAndFacebook()
    {
        // Sound off, the three link buttons and the language panel are all clicked in one run.
        var lines = Menu(3, "click GameUISetting.OnSoundClick", "click GameUISetting.OnMoregameClick",
            "click GameUISetting.OnFanpageClick", "click GameUISetting.OnContactClick", "click GameUISetting.OnLanguageClick", "wait 0.1");
        var s = Play.Find<GameUISetting>();
        Assert.Equal(InhouseConstant.CurrentVersion, s.Version.text);
        Assert.True(Singleton<SoundManager>.Instance.SoundMuted && On(s.SoundOffRegion) && !On(s.SoundOnRegion));
        Assert.Equal("Off", s.SoundState.GetComponent<Text>().text);
        // Each link button opens its address.
        foreach (var url in new[] { InhouseConstant.WEB_SITE, InhouseConstant.FAN_PAGE, InhouseConstant.ABOUT_US })
            Assert.Contains(lines, l => l.EndsWith("open " + url));
        Assert.NotNull(Play.Find<GameUILanguagePanel>());
        // The element fields test true while their objects exist; logged out, only the login entry
        // is there besides remove-ads.
        Assert.True(s.ElementRemoveAd && s.ElementFacebookLogin && !s.ElementFacebookLogout && !s.ElementFacebookInvite);
        Play.Run("click GameUISetting.OnSoundClick");
        Assert.Equal("On", s.SoundState.GetComponent<Text>().text);
        // The restore button gets its callback answer, true, within the click.
        Assert.Contains(Play.Run("click GameUISetting.OnRestorePurchasesClick"), l => l.EndsWith("Restore purchases finished: True"));

        Assert.Same(s.ElementFacebookLogin.GetComponent<GameUIFBLogin>(), Play.Find<GameUIFBLogin>());
        // Login reloads the menu, so the settings tab is opened again before the logged-in entries
        // are checked.
        Play.Run("click GameUIFBLogin.OnLoginClick", "wait 2");     // the menu reloads
        Assert.Equal((Constant.FB_LOGIN_DIAMOND, true), (user.Diamond, user.FBFirstLogin));
        Menu(3);
        s = Play.Find<GameUISetting>();
        Assert.True(!s.ElementFacebookLogin && s.ElementFacebookLogout && s.ElementFacebookInvite);
        Assert.Same(s.ElementFacebookInvite.GetComponent<GameUIFBInvite>(), Play.Find<GameUIFBInvite>());
        Play.Run("click GameUIFBInvite.OnInviteClick");
        Assert.Equal(Constant.FB_LOGIN_DIAMOND + Constant.FB_INVITE_DIAMOND, user.Diamond);
        // Logout takes the EventSystem away at once, and the reloaded menu brings it back within
        // 2.5 seconds.
        Play.Run("click GameUISetting.OnLogoutClick");
        Assert.False(FBManager.IsLoggedIn());
        Assert.Null(GameObject.Find("EventSystem"));    // no more input until the menu reloads
        Play.Run("wait 2.5");
        Assert.True(On(Play.Find<GameUIHome>()));
        Assert.NotNull(GameObject.Find("EventSystem"));
    }

    [Fact]
    public void ShopsTradeCurrenciesAndRewardVideos()
    {
        user.Music = 500;
        user.Diamond = 1;
        // Opened this way, the life shop shows the top bar and a backdrop at 0.86 alpha.
        Play.Run("load GameUIScene", "wait 0.1", "click GameUI.ShowLifeShop true", "wait 1.1");
        var life = Play.Find<GameUIShop>();
        Assert.True(On(life.TopTab) && On(life.VideoButton) && !On(life.LoadingButton));
        Assert.Equal(0.86f, life.GetComponent<Image>().color.a, 3);
        // Five lives cost 220 music, so 8 lives and 500 music become 13 and 280.
        life.Buy5Life();
        Assert.Equal((13, 280), (user.Life, user.Music));
        life.Buy10Life();                               // short of music: the music shop, without blur
        Play.Run("wait 0.1");
        var music = Popup<GameUIShop>("ShopMusicPanel");
        Assert.True(!On(music.TopTab) && music.GetComponent<Image>().color.a == 0);
        // 100 music costs the last diamond, so 280 becomes 380.
        music.Buy100Music();
        Assert.Equal((380, 0), (user.Music, user.Diamond));
        // 1100 music needs a diamond that is not there, so the diamond shop opens.
        music.Buy1100Music();
        Play.Run("wait 0.1");
        var diamond = Popup<GameUIShop>("ShopDiamondPanel");
        // The three free rewards give 2 lives, 10 music and 1 diamond, so 13, 380 and 0 become 15,
        // 390 and 1.
        Play.Run("click GameUIShop.GetFreeLifeClick", "click GameUIShop.GetFreeMusicClick", "click GameUIShop.GetFreeDiamondClick");
        Assert.Equal((15, 390, 1), (user.Life, user.Music, user.Diamond));
        // The home tab's video card gives one more diamond.
        Play.Run("click GameUI.OnTabClick 0", "wait 1.1", "click GameUIVideoWatch.OnVideoWatchClick");
        Assert.Equal(2, user.Diamond);
        Play.Run("click GameUIShop.Quit", "wait 1");
        // A destroyed Unity object tests false, so this checks that Quit destroyed the life shop.
        Assert.False(life);
    }

    [Fact]
    public void LevelPanelShowsProgressAndLevelUpPaysOnClose()
    {
        user.Level = 2;
        // A quarter of the experience level 2 needs fills the panel's bar to a quarter of its
        // container.
        user.Exp = GMath.EXPToLevelUp(2) / 4;
        Play.Run("load GameUIScene", "wait 0.1", "click GameUI.ShowLevelPanel true", "wait 1");
        var panel = Play.Find<GameUILevel>();
        int reward = GMath.MusicByLevelUp(2);
        Assert.Equal(("2", user.Exp + "/" + GMath.EXPToLevelUp(2)), (panel.UserLevel.text, panel.UserExp.text));
        // The two level slots show the music reward for level 2 and the song it unlocks.
        Assert.Equal(new[] { "x " + reward, "Ode to Joy" }, Under<GameUILevelSlot>(panel).Select(s => s.AwardValueText.text));
        var bar = panel.ExpBarContainer.GetComponent<RectTransform>().rect.width;
        Assert.Equal(bar / 4, panel.ExpBarCoreImage.GetComponent<RectTransform>().sizeDelta.x, 0);
        Play.Run("click GameUILevel.Quit", "wait 1");
        Assert.False(panel);

        (Playfield.SONGID, Playfield.GAMEMODE, TPlaylistMenu.SHOWED) = ("227", GameMode.PlayMode, false);   // a round ends: its over panel
        // The statics above set song 227 in play mode with TPlaylistMenu.SHOWED cleared; seed 3,
        // the start tile, one tap and three seconds end the round, and the over panel then opens
        // the level-up panel.
        Play.Run("seed 3", "load PlayScene_PlayMode", "wait 1", "click PianoStartTile.OnPointerDown", "wait 0.1", "tap 620 1250",
            "wait 3", "click OverPanel.ShowLevelUpPanel", "wait 1");
        var up = Play.Find<GameUILevelUp>();
        Assert.Equal("2", up.UserLevel.text);
        Assert.Equal(new[] { "MusicTypeSprite", "SongTypeSprite" }, Under<GameUILevelSlot>(up).Select(s => s.AwardTypeImage.sprite.name));
        int music = user.Music;
        var lines = Play.Run("click GameUILevelUp.Quit", "wait 1");
        // Closing the level-up panel pays the level 2 music reward and plays the money sound.
        Assert.Equal(music + reward, user.Music);
        Assert.Contains(lines, l => l.Contains("audio Audio/Sounds/Money"));
        Assert.False(up);
    }

    [Fact]
    public void TopBarFollowsUserDataCountdownAndAnimations()
    {
        (user.Exp, user.Music, user.Diamond) = (64, 40, 3);
        // One life is 100 seconds into its wait and the countdown shows 00:50, or 00:49 if a
        // second passes, so in these numbers a life comes back every 150 seconds.
        user.RewindLifeTime = DateTime.Now.AddSeconds(-100).Ticks;
        Play.Run("load GameUIScene", "wait 0.1");
        var top = Play.Find<GameUITopTab>();
        Assert.Equal(("1", "8", "40", "3"), (top.UserLevel.text, top.UserLife.text, top.UserMusic.text, top.UserDiamond.text));
        Assert.Contains(top.UserTimeRewind.text, new[] { "00:50", "00:49" });
        // 64 experience fills half the bar, whose usable width is the container's less 2 points.
        float full = top.ExpBarContainer.GetComponent<RectTransform>().rect.width - 2;
        Assert.Equal(full / 2, top.ExpBarCoreImage.GetComponent<RectTransform>().sizeDelta.x, 0);

        string Clones() => string.Join(",", Under<Image>(top).Where(i => i.name.StartsWith("Clone")).Select(i => i.name));
        // Gaining diamonds and spending a life each fly a cloned icon, while losing 40 music flies
        // none.
        udm.UserChangeDiamond(2);
        udm.UserUseLife(1);
        udm.UserChangeMusic(-40);
        Play.Run("wait 0.1");
        Assert.Equal(("7", "0", "5"), (top.UserLife.text, top.UserMusic.text, top.UserDiamond.text));
        Assert.Equal("Clone Diamond Icon,Clone Life Icon", Clones());
        Play.Run("wait 0.5");
        Assert.Equal("Clone Life Icon", Clones());      // the bump lasts half the drop
        Play.Run("wait 0.5");
        Assert.Equal("", Clones());

        // This moves the wait 10 seconds past a full period: one life returns, so 7 becomes 8, and
        // the next countdown runs on from where the last ended, so 150 less 10 leaves 02:20.
        user.RewindLifeTime = DateTime.Now.AddSeconds(-Constant.TIME_TO_REWIND_A_LIFE - 10).Ticks;
        Play.Run("wait 0.1");                           // a life comes back on the real clock: bump, new countdown
        Assert.Equal("8", top.UserLife.text);
        Assert.Contains(top.UserTimeRewind.text, new[] { "02:20", "02:19" });
        Assert.Equal("Clone Life Icon", Clones());
        // No wait follows these calls, so the level text and the hidden countdown change within
        // them; reaching USER_MAX_FREE_LIFE stops the countdown.
        udm.UserChangeExp(GMath.EXPToLevelUp(1));
        udm.UserChangeLife(Constant.USER_MAX_FREE_LIFE);
        Assert.Equal("2", top.UserLevel.text);
        Assert.False(On(top.UserTimeRewind));           // no countdown at the free cap
    }
}
