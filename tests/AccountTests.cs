// The player's account through the menu: daily reward, language, saved data, Facebook, ads, purchases, avatar cache, rating.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test and calls Dispose after it, and Harness turns off
/// parallel runs, so the singletons, PlayerPrefs and static fields the game keeps carry over from
/// one test to the next; the constructor puts back what these tests change.
/// </summary>
public class AccountTests : IDisposable
{
    /// <summary>
    /// This is the UserDataManager's own User object, reset in place by FreshUser, so each change
    /// the game makes through the manager shows here.
    /// </summary>
    readonly User user;

    public AccountTests()
    {
        // Init has an empty body; calling it makes sure Harness's static constructor has set the
        // data folder, the proxies and the line capture before any game code runs.
        Harness.Init();
        // Dispose also runs before the test, so the state is right even after a test of another
        // class, such as MenuTests, which has no Dispose.
        Dispose();
        user = Harness.FreshUser();
        // The index is static, so it is reset here rather than left from a previous test.
        GameUI.LastSessionIndex = 0;
        // A test that clicks the sound button once leaves the sound muted, so Unmute is called
        // only in that case.
        if (Singleton<SoundManager>.Instance.SoundMuted) Singleton<SoundManager>.Instance.Unmute();
    }

    public void Dispose()   // also before each test: logged out, in English, the store unpaid
    {
        UnityPurchasing.PaymentsAccepted = false;
        if (FBManager.IsLoggedIn()) FBManager.Logout();
        // The language is also saved in PlayerPrefs under NLANGUAGE_KEY, as the language test
        // checks, so switching back here keeps a later test from starting in Vietnamese.
        if (Singleton<NLANG>.Instance.CurrentLanguage != NLanguage.EN) Singleton<NLANG>.Instance.SwitchLanguageTo(NLanguage.EN);
    }

    /// <summary>
    /// Text throws when no object of that name is found, which fails the test; Shown is the check
    /// for an object that may be absent.
    /// </summary>
    static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;
    static bool Shown(string name) => GameObject.Find(name) != null;
    /// <summary>
    /// This is a void check on one promotion, so it serves both as a direct assertion and as the
    /// Assert.All callback.
    /// </summary>
    static void Icon(GameUIPromotion p) => Assert.Equal((100, 100), (p.CoreIcon.sprite.texture.width, p.CoreIcon.sprite.texture.height));   // the shipped blank icon
    /// <summary>
    /// This sets GameUI's private static FIRST_PROMOTION to false through reflection; the promotion
    /// test shows the popup after this and not on the next menu load, so tests call it before each
    /// load that should be able to show the popup.
    /// </summary>
    static void PromotionNotShownThisRun() => typeof(GameUI).GetField("FIRST_PROMOTION", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);

    [Fact]
    public void DailyRewardCardGrantsTodaysRewardOnce()
    {
        // The reward type asserted below depends on the seed being set before the scene loads and
        // the card draws.
        Play.Run("seed 5", "load GameUIScene", "wait 1");
        var reward = user.TodayReward;                      // drawn by the card as it starts
        // With this seed the reward is lives, shown on the card as "x " and the amount.
        Assert.Equal((DailyRewardType.LIFE, "x " + reward.value), (reward.code, Text("AwardValue")));
        Assert.Contains("sprite=LifeType", Play.Dump("AwardType"));

        // Printed lines start with a time stamp, so tests match their ends.
        var lines = Play.Run("click GameUIAwardToday.OnAwardClick", "wait 1");
        Assert.Contains(lines, l => l.EndsWith("audio Audio/Sounds/Life 0.5"));
        // The claim adds the reward to the fresh player's USER_DEFAULT_LIFE, both in the data and
        // in the top bar.
        Assert.Equal(Constant.USER_DEFAULT_LIFE + reward.value, user.Life);
        Assert.Equal((Constant.USER_DEFAULT_LIFE + reward.value).ToString(), Text("UserLife"));
        Assert.Null(Play.Find<GameUIAwardToday>());         // the card leaves the home tab
        Play.Run("load GameUIScene", "wait 1");
        Assert.Null(Play.Find<GameUIAwardToday>());         // and stays away today
    }

    [Fact]
    public void LanguagePanelSwitchesTheTextsOnScreenOnDoneOnly()
    {
        // Tab 3 is the settings tab; choosing Chinese and leaving with Exit keeps English, the
        // panel closes and the labels stay in English.
        Play.Run("load GameUIScene", "wait 1", "click GameUI.OnTabClick 3", "wait 1",
            "click GameUISetting.OnLanguageClick", "wait 1", "click GameUILanguagePanel.OnChinaClick", "click GameUILanguagePanel.OnExitClick", "wait 1");
        Assert.Null(Play.Find<GameUILanguagePanel>());
        Assert.Equal((NLanguage.EN, "On"), (Singleton<NLANG>.Instance.CurrentLanguage, Text("SoundState")));

        Play.Run("click GameUISetting.OnLanguageClick", "wait 1");
        // The flags show which language is selected in the panel.
        Assert.True(Shown("EnglishImage") && !Shown("VietNamImage"));   // the flag of the language in use
        // Picking a language moves the selection at once but leaves the screen texts as they are
        // until Done.
        Play.Run("click GameUILanguagePanel.OnVietNamClick");
        Assert.True(Shown("VietNamImage") && !Shown("EnglishImage") && !Shown("ChinaImage"));
        Assert.Equal("On", Text("SoundState"));
        var lines = Play.Run("click GameUILanguagePanel.OnDoneClick", "wait 1");
        Assert.Contains(lines, l => l.EndsWith("Switch to language: VN"));
        // After Done the settings labels are drawn in Vietnamese, and the promotion card takes its
        // Vietnamese text from the saved promotion info.
        Assert.Equal("Bật", Text("SoundState"));
        Assert.Equal(InhouseSDK.Instance.SavedPromotionInfo.PromotionAppTextVN, Play.Find<GameUISetting>().ElementPromotion.CoreText.text);
        // The choice is saved as the enum's integer value.
        Assert.Equal((int)NLanguage.VN, PlayerPrefs.GetInt("NLANGUAGE_KEY"));
        Play.Run("click GameUISetting.OnSoundClick");       // a key set later is drawn in the new language
        Assert.Equal("Tắt", Text("SoundState"));
        // This second click puts the sound back on; the constructor also unmutes when a test
        // leaves it off.
        Play.Run("click GameUISetting.OnSoundClick");
    }

    [Fact]
    public void WhatOneRunEarnsIsOnTheScreensOfTheNext()
    {
        // The song for the play scene is set through Playfield's static field before the scene
        // loads.
        Playfield.SONGID = "228";
        // Claiming the reward raises lives above the default; the round then starts with one tap,
        // ends on a wrong tap, and the run quits.
        Play.Run("seed 5", "load GameUIScene", "wait 1", "click GameUIAwardToday.OnAwardClick", "wait 1",
            "load PlayScene_PlayMode", "wait 0.5", "tap 280 320", "tap 40 300", "wait 3", "quit");
        int life = user.Life;
        Assert.True(life > Constant.USER_DEFAULT_LIFE);

        // The next run: a new process reads the files it finds (here: copied into a new data folder).
        string dir = Directory.CreateTempSubdirectory("game-tests").FullName;
        // Only the files at the top of the data folder are copied, and GAME_DATA_PATH, which
        // Harness set at start-up, now names the copy for the rest of the tests.
        foreach (var f in Directory.GetFiles(Application.persistentDataPath)) File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
        // The return value is not needed, because the user field already holds the object
        // FreshUser resets.
        Harness.FreshUser();                                // nothing carried over in memory
        // The manager's private Awake is called again through reflection; the asserts below find
        // the saved life count, last song and song record, so this call reads the data from the
        // folder GAME_DATA_PATH names.
        typeof(UserDataManager).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Singleton<UserDataManager>.Instance, null);

        Play.Run("load GameUIScene", "wait 1");
        Assert.Equal(life.ToString(), Text("UserLife"));
        // Song 228, played in the first run, shows as the last played song on the home tab.
        Assert.Equal("Ode to Joy", Text("TopLastPlayTitle"));
        Assert.Null(Play.Find<GameUIAwardToday>());
        Assert.Contains(Singleton<UserDataManager>.Instance.User.SongRecords, r => r.SongID == "228");
    }

    [Fact]
    public void FacebookLoginAndInviteRewardOnceAndTheProfileIsKept()
    {
        Play.Run("load GameUIScene", "wait 1");
        // Dispose logged the player out, so the first-login card shows with its diamond award.
        Assert.True(Shown("FirstLogin"));
        Assert.Equal("x " + Constant.FB_LOGIN_DIAMOND, Text("LoginAward"));
        // The login prints the profile's id, name and picture query; the two seconds let the
        // reload finish.
        var lines = Play.Run("click GameUIFBLogin.OnLoginClick", "wait 2");     // the menu reloads
        Assert.Contains(lines, l => l.EndsWith("Get user info: 900001 - Tess Tester - " + FBGraphUtil.GetPictureQuery("900001", FBConstant.FB_USER_AVATAR_WIDTH, FBConstant.FB_USER_AVATAR_HEIGHT)));
        // A fresh user has no diamonds, so the balance equals the login award, and the first-login
        // flag is now set.
        Assert.Equal((Constant.FB_LOGIN_DIAMOND, true), (user.Diamond, user.FBFirstLogin));
        Assert.Equal("Tess Tester", FBManager.GetCachedMeInfo().Name);
        Assert.True(Play.Find<GameUIHome>().Icon.gameObject.activeSelf);       // the profile picture
        Assert.Null(Play.Find<GameUIFBLogin>());
        Assert.True(Shown("FirstInvite"));
        Assert.Equal("x " + Constant.FB_INVITE_DIAMOND, Text("InviteAward"));

        // Two invites send two app requests to the same three friends but pay the invite award
        // once, and the card turns from the first-invite version to the plain invite version.
        lines = Play.Run("click GameUIFBInvite.OnInviteClick", "click GameUIFBInvite.OnInviteClick");
        Assert.Equal(2, lines.Count(l => l.Contains("app request \"" + Singleton<NLANG>.Instance.GetString("Play piano with me") + "\" sent to inv-a1,inv-b2,inv-c3")));
        Assert.Equal(Constant.FB_LOGIN_DIAMOND + Constant.FB_INVITE_DIAMOND, user.Diamond);   // once a day
        Assert.True(Shown("Invite") && !Shown("FirstInvite"));

        // Logging out from the settings tab clears the cached profile, hides the picture and
        // brings back the plain login card, not the first-login one.
        Play.Run("click GameUI.OnTabClick 3", "wait 1", "click GameUISetting.OnLogoutClick", "wait 2");
        Assert.Null(FBManager.GetCachedMeInfo());
        Assert.False(Play.Find<GameUIHome>().Icon.gameObject.activeSelf);
        Assert.True(Shown("Login") && !Shown("FirstLogin"));
        // A second login pays nothing more.
        Play.Run("click GameUIFBLogin.OnLoginClick", "wait 2");
        Assert.Equal(Constant.FB_LOGIN_DIAMOND + Constant.FB_INVITE_DIAMOND, user.Diamond);
    }

    /// <summary>
    /// This plays one round of the default song with seed 1 and returns the lines it printed; the
    /// ad tests count rounds with it.
    /// </summary>
    static System.Collections.Generic.List<string> Round()
    {
        Playfield.SONGID = Constant.DEFAULT_SONG_ID;
        return Play.Run("seed 1", "load PlayScene_PlayMode", "wait 0.5", "tap 280 320", "tap 40 300", "wait 3");   // start, then a wrong tap
    }

    [Fact]
    public void InterstitialEveryFewRoundsRewardedVideoAndPromotion()
    {
        // The interstitial counter is kept in PlayerPrefs under InterstitalAdCount, spelled as
        // shown. The ad shows on the round that ends with the counter already at BigAdDelay, and
        // the counter then goes back to 0. For example, with a delay of 3, a count of 2 becomes 3
        // without an ad, and the next round shows one and resets the count.
        int delay = InhouseSDK.Instance.BigAdDelay;
        PlayerPrefs.SetInt("InterstitalAdCount", delay - 1);
        Assert.DoesNotContain(Round(), l => l.Contains("interstitial"));
        Assert.Equal(delay, PlayerPrefs.GetInt("InterstitalAdCount"));
        var lines = Round();
        Assert.Single(lines, l => l.Contains("Admob: interstitial " + InhouseConstant.ADMOB_INTERSTITIAL_ID + " shown"));
        Assert.Equal(0, PlayerPrefs.GetInt("InterstitalAdCount"));
        // The round's over panel is on screen after the ad, with the blank promotion icon, and
        // time runs at normal speed again.
        Assert.NotNull(Play.Find<OverPanel>());            // the round's panel after the ad
        Icon(Play.Find<OverPanel>().ThePromotion);
        Assert.Equal(1f, Time.timeScale);

        // The over panel's free diamond button plays a rewarded video; finishing it gives
        // DIAMOND_WATCH_VIDEO to a player who had none.
        lines = Play.Run("click OverPanel.OnFreeDiamondClick");
        Assert.Contains(lines, l => l.EndsWith("Unity Ads: video rewardedVideo shown: Finished"));
        Assert.Equal(Constant.DIAMOND_WATCH_VIDEO, user.Diamond);

        var info = InhouseSDK.Instance.SavedPromotionInfo;
        // MIN_LEVEL_TO_SHOW_PROMOTION itself is enough for the popup; the next test shows that one
        // level lower is not.
        user.Level = InhouseConstant.MIN_LEVEL_TO_SHOW_PROMOTION;
        PromotionNotShownThisRun();
        lines = Play.Run("load GameUIScene", "wait 1");
        Assert.Contains(lines, l => l.EndsWith("Show Promotion"));
        var popup = Play.Find<PromotionPopup>();
        // The popup is placed under GameUI's popup container and shows the English promotion text.
        Assert.Equal((popup.transform.parent, info.PromotionAppTextEN), (Play.Find<GameUI>().PopupContainer.transform, popup.CoreText.text));
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<GameUIPromotion>().Length);   // the popup and the home card
        Assert.All(UnityEngine.Object.FindObjectsOfType<GameUIPromotion>(), Icon);
        // Neither promotion icon reports a missing image.
        Assert.DoesNotContain(lines, l => l.Contains("Not found image"));
        Play.Run("click PromotionPopup.OnCloseClick", "wait 0.1");
        Assert.Null(Play.Find<PromotionPopup>());
        // The home card opens the promotion link.
        lines = Play.Run("click GameUIPromotion.OnShowPromotionClick");     // the card on the home tab
        Assert.Contains(lines, l => l.EndsWith("open " + info.PromotionLink));
        // Without another PromotionNotShownThisRun, the popup does not come back on a new load.
        Play.Run("load GameUIScene", "wait 1");
        Assert.Null(Play.Find<PromotionPopup>());           // once a run
    }

    [Fact]
    public void NoAdsBuyersAndLowLevelsGetNeitherInterstitialNorPromotionPopup()
    {
        // A no-ads buyer whose counter has reached BigAdDelay gets no interstitial, yet the
        // counter still goes back to 0.
        user.BoughtNoAd = true;
        user.Level = InhouseConstant.MIN_LEVEL_TO_SHOW_PROMOTION;
        PlayerPrefs.SetInt("InterstitalAdCount", InhouseSDK.Instance.BigAdDelay);
        Assert.DoesNotContain(Round(), l => l.Contains("interstitial"));
        Assert.Equal(0, PlayerPrefs.GetInt("InterstitalAdCount"));
        // There are two cases: a buyer at the promotion level, and a non-buyer one level under it;
        // neither gets the popup.
        foreach (var (noAd, level) in new[] { (true, user.Level), (false, user.Level - 1) })
        {
            (user.BoughtNoAd, user.Level) = (noAd, level);
            // The flag is cleared before each load, so only the buyer or level rule can hold the
            // popup back.
            PromotionNotShownThisRun();
            Assert.DoesNotContain(Play.Run("load GameUIScene", "wait 1"), l => l.EndsWith("Show Promotion"));
            Assert.Null(Play.Find<PromotionPopup>());
        }
        Assert.NotNull(Play.Find<GameUIPromotion>());       // the home card stays
    }

    [Fact]
    public void PurchasesFromTheScreensAreDeclinedUnlessPaid()
    {
        Play.Run("load GameUIScene", "wait 1", "click GameUI.OnTabClick 3", "wait 1");
        // The remove-ads entry and the 10-diamond pack both reach the store, which declines
        // because PaymentsAccepted is false, so nothing is granted.
        var lines = Play.Run("click GameUISetting.OnRemoveAdClick", "click GameUI.ShowDiamondShop false", "wait 1", "click GameUIShop.Buy10Diamond", "wait 1");
        Assert.Contains(lines, l => l.EndsWith("Purchase failed: " + InhouseConstant.IAP_NO_ADS + ", PaymentDeclined"));
        Assert.Contains(lines, l => l.EndsWith("Purchase failed: " + InhouseConstant.IAP_10_DIAMOND + ", PaymentDeclined"));
        Assert.Equal((false, 0), (user.BoughtNoAd, user.Diamond));
        Assert.True(Shown("ElementRemoveAd"));
        // The switch is static, so finally turns it off even when the run throws; Dispose also
        // does so after the test.
        try
        {
            UnityPurchasing.PaymentsAccepted = true;
            // With payments accepted, the 53-diamond pack and no-ads go through ProcessPurchase
            // and are granted.
            Play.Run("click GameUIShop.Buy53Diamond", "click GameUISetting.OnRemoveAdClick", "wait 1");
        }
        finally
        {
            UnityPurchasing.PaymentsAccepted = false;
        }
        Assert.Equal((true, 53), (user.BoughtNoAd, user.Diamond));
        Assert.Equal("53", Text("UserDiamond"));
        Assert.False(Shown("ElementRemoveAd"));             // the entry leaves the settings
    }

    [Fact]
    public void AvatarIsCachedAsPngAndLoadedFromTheCacheNextTime()
    {
        // A 120 by 100 picture with one red pixel is written as a PNG file, and its address is set
        // as the stored Facebook profile's image, which the home tab loads as the avatar.
        var tex = new Texture2D(120, 100);
        tex.SetPixel(3, 4, Color.red);
        string png = Path.Combine(Directory.CreateTempSubdirectory("avatar").FullName, "me.png"), url = "file://" + png;
        File.WriteAllBytes(png, tex.EncodeToPNG());
        FBManager.Login(() => { });
        PlayerPrefs.SetString("FB_ME_ID", "900001");        // the profile FBManager keeps
        PlayerPrefs.SetString("FB_ME_IMAGE", url);

        var lines = Play.Run("load GameUIScene", "wait 0.5");
        Assert.Contains(lines, l => l.EndsWith("APPLY IMAGE FROM DOWNLOADING"));
        // The cache file is named by the MD5 hash of the address plus .png, in the persistent data
        // folder.
        string cached = Path.Combine(Application.persistentDataPath, ImageCacher.GetMd5Hash(url) + ".png");
        Assert.True(File.Exists(cached));
        // With the source gone, the next load can only show the picture from the cache.
        File.Delete(png);

        lines = Play.Run("load GameUIScene", "wait 0.5");
        Assert.Contains(lines, l => l.EndsWith("APPLY IMAGE FROM GETTING IN CACHE"));
        Assert.Contains(lines, l => l.EndsWith("DOWNLOAD IMAGE FAILED"));   // the refresh fails; the cached one stays
        var sprite = Play.Find<GameUIHome>().CoreIcon.GetComponent<Image>().sprite;
        // The shown picture has the cached image's 120 by 100 size.
        Assert.Equal((120, 100), (sprite.texture.width, sprite.texture.height));

        // A new address while the last one's download is on its way: the old image is neither shown
        // nor cached under the new address, whose cached copy shows.
        var cacher = Play.Find<GameUIHome>().CoreIcon;
        // gone equals url, whose file was deleted; newPng holds another 120 by 100 picture.
        string newPng = Path.Combine(Path.GetDirectoryName(png), "new.png"), gone = "file://" + png;
        File.WriteAllBytes(newPng, tex.EncodeToPNG());
        string goneCached = Path.Combine(Application.persistentDataPath, ImageCacher.GetMd5Hash(gone) + ".png");
        // The cache entry of that address is overwritten with a 60 by 50 picture, so it can be
        // told apart from the 120 by 100 download.
        File.WriteAllBytes(goneCached, new Texture2D(60, 50).EncodeToPNG());
        // Frames runs the call, then the frames, and returns the lines printed meanwhile.
        Harness.Frames(1, () => cacher.SetURL("file://" + newPng, true));   // not cached: the download starts
        // Within the next three frames the address goes back to the deleted file, and the avatar
        // must not apply the new download.
        lines = Harness.Frames(3, () => cacher.SetURL(gone, true));
        Assert.DoesNotContain(lines, l => l.EndsWith("APPLY IMAGE FROM DOWNLOADING"));
        sprite = cacher.GetComponent<Image>().sprite;
        var kept = new WWW("file://" + goneCached).texture;
        Assert.Equal((60, 50, 60, 50), (sprite.texture.width, sprite.texture.height, kept.width, kept.height));
    }

    [Fact]
    public void RatingCountsOnlyAfterFourteenSecondsAway()
    {
        // Leaving and coming straight back after the rate click does not count as a rating, and
        // the card stays.
        Play.Run("load GameUIScene", "wait 1", "click GameUIRateUs.OnRateUsClick", "pause", "resume", "wait 0.5");
        Assert.False(user.Rated);                           // back too soon
        Assert.NotNull(Play.Find<GameUIRateUs>());
        // After 14.2 seconds away, the rating page opens, the user is marked as rated, the
        // thank-you text shows and the card leaves.
        var lines = Play.Run("click GameUIRateUs.OnRateUsClick", "pause", "sleep 14.2", "resume", "wait 1");
        Assert.Contains(lines, l => l.EndsWith("open " + InhouseConstant.RatingURL));
        Assert.True(user.Rated);
        Assert.Equal(Singleton<NLANG>.Instance.GetString("Rating Thank"), Text("ContentText"));
        Assert.Null(Play.Find<GameUIRateUs>());
    }
}
