// User data rules of UserDataManager: lives, levels, records, unlocks, challenges, daily rules, events, saving.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the rules UserDataManager applies to one user: lives refilled by elapsed time up to the
/// free cap, experience and levels, song records and unlocks, challenge bests, once-a-day rewards
/// and invites, events sent to delegates, and loading saved data in a new manager. Each test gets a
/// fresh user with a Recorder added as a delegate, and Dispose removes it. Count tallies recorded
/// events, optionally only those whose value Equals the one given, and SecondsAgo moves a tick time
/// back so a test can fake elapsed time without waiting.
/// </summary>
public class UserDataTests : IDisposable
{
    readonly UserDataManager udm;
    readonly User user;
    readonly Recorder rec = new Recorder();

    public UserDataTests()
    {
        Harness.Init();
        udm = Singleton<UserDataManager>.Instance;
        user = Harness.FreshUser();
        udm.AddDelegate(rec);
    }

    public void Dispose() => udm.RemoveDelegate(rec);

    /// <summary>
    /// Equals compares the boxed values, so 2 matches an event value of 2, and a null value counts
    /// that event with any value.
    /// </summary>
    int Count(UserDataEvent e, object value = null) => rec.Events.Count(x => x.Item1 == e && (value == null || value.Equals(x.Item2)));

    /// <summary>
    /// A second is 10,000,000 ticks, so SecondsAgo(t, 10) is t minus 100,000,000.
    /// </summary>
    static long SecondsAgo(long ticks, int seconds) => ticks - TimeSpan.FromSeconds(seconds).Ticks;

    [Fact]
    public void LivesComeBackOnTheRealClockUpToTheFreeCap()
    {
        int cap = Constant.USER_MAX_FREE_LIFE, step = Constant.TIME_TO_REWIND_A_LIFE;
        user.Life = cap;
        udm.UserUseLife(3);                                         // the countdown starts now
        // Moving the start back two steps and 10 s means two lives are due and 10 s of the third
        // step have passed.
        user.RewindLifeTime = SecondsAgo(user.RewindLifeTime, 2 * step + 10);
        Host.RunFrame();
        Assert.Equal(cap - 1, user.Life);
        // About step − 10 s remain to the next life; the extra 2 s allow for time spent running
        // the test.
        Assert.InRange(udm.SecondRetainToRewindLife, step - 12, step - 10);
        // Each returned life sends its own event, two here.
        Assert.Equal(2, Count(UserDataEvent.USER_REWIND_LIFE));
        Assert.Equal(1, Count(UserDataEvent.USER_TIME_REWIND_LIFE_CHANGED, udm.SecondRetainToRewindLife));

        // Ten more steps would return more than the three lives missing.
        user.RewindLifeTime = SecondsAgo(user.RewindLifeTime, 10 * step);
        Host.RunFrame();
        Assert.Equal(cap, user.Life);                               // no more than the cap
        Assert.Equal(0, udm.SecondRetainToRewindLife);

        udm.UserChangeLife(5);                                      // bought lives go above it
        user.RewindLifeTime = SecondsAgo(user.RewindLifeTime, 10 * step);
        // Using 4 of cap + 5 leaves cap + 1, still above the cap, so ten steps of waiting return
        // nothing.
        udm.UserUseLife(4);
        Host.RunFrame();
        Assert.Equal(cap + 1, user.Life);                           // above the cap nothing comes back
        udm.UserUseLife(2);                                         // below it again: a new countdown from now
        Host.RunFrame();
        Assert.Equal(cap - 1, user.Life);
        // The new countdown starts at the full step, less at most 2 s.
        Assert.InRange(udm.SecondRetainToRewindLife, step - 2, step);
    }

    [Fact]
    public void ExperienceRaisesSeveralLevelsUpToTheMaximum()
    {
        // 127 is one short of leaving level 1, which therefore needs 128.
        Assert.False(udm.UserChangeExp(127));
        Assert.Equal((1, 127), (user.Level, user.Exp));
        // 1 finishes level 1, EXPToLevelUp(2) finishes level 2, and 5 is left over at level 3.
        int gain = 1 + GMath.EXPToLevelUp(2) + 5;
        Assert.True(udm.UserChangeExp(gain));
        Assert.Equal((3, 5), (user.Level, user.Exp));
        Assert.Equal(1, Count(UserDataEvent.USER_LEVEL_CHANGED, 2));
        Assert.Equal(1, Count(UserDataEvent.USER_EXP_CHANGED, gain));

        int max = Constant.USER_MAX_LEVEL;
        user.Level = max - 1;
        user.Exp = 0;
        // Exp for two levels from max − 1 stops at max and keeps the rest, EXPToLevelUp(max) + 7,
        // as exp.
        Assert.True(udm.UserChangeExp(GMath.EXPToLevelUp(max - 1) + GMath.EXPToLevelUp(max) + 7));
        Assert.Equal((max, GMath.EXPToLevelUp(max) + 7), (user.Level, user.Exp));
        // At the top level more exp reports no level up.
        Assert.False(udm.UserChangeExp(1000000));
        Assert.Equal(max, user.Level);
    }

    [Fact]
    public void SongRecordsRiseUnlocksVideosAndLikes()
    {
        bool isNew = false, ranking = false;
        // Each tuple is level, score and whether it is a new best; a new best also sets the
        // ranking flag, an equal or lower score sets neither.
        foreach (var (level, score, expectNew) in new[] { (2, 100, true), (3, 50, false), (1, 100, false), (1, 120, true) })
        {
            udm.UserPlaySong("228", level, score, ref isNew, ref ranking);
            Assert.Equal((expectNew, expectNew), (isNew, ranking));
        }
        var record = Assert.Single(user.SongRecords);
        // The single record keeps the best score, 120, and the highest level played, 3, though the
        // last play was at level 1.
        Assert.Equal(("228", 3, 120), (record.SongID, record.PlayedLevel, record.BestScore));

        udm.UserUnlockSong("230");
        // Unlocking adds a record with level and score 0.
        Assert.Contains(user.SongRecords, r => r.SongID == "230" && r.PlayedLevel == 0 && r.BestScore == 0);
        Assert.Equal(1, Count(UserDataEvent.USER_UNLOCK_SONG, "230"));

        int videos = Singleton<LCDataManager>.Instance.SongTable.RowList.Find(r => r.SongID == "232").VideoToUnlock;
        Assert.True(videos > 1);
        // All videos but the last leave the song locked; the last one unlocks it with one unlock
        // event.
        for (int i = 1; i < videos; i++) udm.UserWatchVideoToUnlockSong("232");
        Assert.DoesNotContain(user.SongRecords, r => r.SongID == "232");
        udm.UserWatchVideoToUnlockSong("232");
        Assert.Contains(user.SongRecords, r => r.SongID == "232");
        Assert.Equal(videos, user.VideoRecords.Single(v => v.SongID == "232").VideoCount);
        Assert.Equal(videos, Count(UserDataEvent.USER_WATCH_VIDEO_TO_UNLOCK_SONG, "232"));
        Assert.Equal(1, Count(UserDataEvent.USER_UNLOCK_SONG, "232"));

        udm.UserLikeSong("229");
        // A second like does not add the ID twice, but every call still sends an event: two likes
        // and one dislike make three.
        udm.UserLikeSong("229");
        Assert.Equal(new[] { "229" }, user.FavouriteSongIDs);
        udm.UserDislikeSong("229");
        Assert.Empty(user.FavouriteSongIDs);
        Assert.Equal(3, Count(UserDataEvent.USER_LIKE_OR_UNLIKE_SONG, "229"));
    }

    [Fact]
    public void ChallengeBestsRiseAndWorldRecordsNeverFallBelowThem()
    {
        // A best counts only when it beats the old one, so 4 and an equal 5 return false.
        Assert.True(udm.UserPlayBeginnerChallenge(5));
        Assert.False(udm.UserPlayBeginnerChallenge(4));
        Assert.False(udm.UserPlayBeginnerChallenge(5));
        Assert.True(udm.UserPlaySkilledChallenge(Constant.SKILLED_WORLD_RECORD + 2));
        Assert.True(udm.UserPlayMasterChallenge(3));
        Assert.Equal((5f, Constant.SKILLED_WORLD_RECORD + 2, 3f), (user.BestBeginnerChallenge, user.BestSkilledChallenge, user.BestMasterChallenge));
        // A world record is its constant unless the user's best beats it: the skilled best of
        // constant + 2 comes back, the beginner 5 does not.
        Assert.Equal(Constant.BEGINNER_WORLD_RECORD, udm.BeginnerWorldRecord());
        Assert.Equal(Constant.SKILLED_WORLD_RECORD + 2, udm.SkilledWorldRecord());
        Assert.Equal(Constant.MASTER_WORLD_RECORD, udm.MasterWorldRecord());
    }

    [Fact]
    public void DailyRewardAndFacebookInviteOnceADay()
    {
        long yesterday = DateTime.Today.AddDays(-1).Ticks;
        Assert.False(udm.DoesUserReceiveDailyReward());
        // Different seeds still return the same object, so the reward is chosen once and kept.
        UnityEngine.Random.InitState(1);
        var reward = udm.UserTodayReward();
        UnityEngine.Random.InitState(2);
        Assert.Same(reward, udm.UserTodayReward());
        // The range follows the reward's kind; any kind but DIAMOND and LIFE uses the big-music
        // range.
        var (min, max) = reward.code == DailyRewardType.DIAMOND ? (Constant.GIFT_TILE_DIAMOND_MIN, Constant.GIFT_TILE_DIAMOND_MAX)
            : reward.code == DailyRewardType.LIFE ? (Constant.GIFT_TILE_LIFE_MIN, Constant.GIFT_TILE_LIFE_MAX)
            : (Constant.GIFT_TILE_BIG_MUSIC_MIN, Constant.GIFT_TILE_BIG_MUSIC_MAX);
        Assert.InRange(reward.value, min, max);

        var before = (user.Diamond, user.Life, user.Music);
        udm.UserReceivedDailyReward(reward);
        Assert.True(udm.DoesUserReceiveDailyReward());
        // The value is added to exactly one of diamonds, lives or music.
        Assert.Equal(reward.value, user.Diamond + user.Life + user.Music - before.Diamond - before.Life - before.Music);
        Assert.Equal(reward.code == DailyRewardType.DIAMOND, user.Diamond != before.Diamond);
        Assert.Equal(reward.code == DailyRewardType.LIFE, user.Life != before.Life);
        Assert.Equal(1, Count(UserDataEvent.USER_DID_RECEIVE_DAILY_REWARD));

        // A reward stored on the user is returned unchanged while its day lasts.
        user.TodayReward = new DailyReward { code = DailyRewardType.MUSIC, value = 999 };
        Assert.Equal(999, udm.UserTodayReward().value);             // kept in the user data all day
        // Setting both days to yesterday makes a new reward, worth 1 to 20, due and not yet
        // received.
        user.TodayRewardDay = user.ReceivedRewardDay = yesterday;    // a new day
        Assert.InRange(udm.UserTodayReward().value, 1, 20);
        Assert.False(udm.DoesUserReceiveDailyReward());

        Assert.False(udm.DidUserFirstLogin());
        udm.UserFirstLogin();
        Assert.True(udm.DidUserFirstLogin());
        Assert.False(udm.DidUserInviteFBFriendsToday());
        udm.UserInviteFbFriendsToday();
        Assert.True(udm.DidUserInviteFBFriendsToday());
        // The invite counts only for the day stored in FBInviteDay.
        user.FBInviteDay = yesterday;
        Assert.False(udm.DidUserInviteFBFriendsToday());
    }

    [Fact]
    public void DelegatesGetFirstAddThenEveryChange()
    {
        // rec was already added in the constructor, yet its events hold a single first-add entry
        // after this call.
        udm.AddDelegate(rec);
        Assert.Equal(new (UserDataEvent, object)[] { (UserDataEvent.USER_DELEGATE_FIRST_ADD, null) }, rec.Events);
        udm.UserChangeDiamond(5);
        udm.UserUseDiamond(2);
        udm.UserChangeMusic(3);
        udm.UserUseLife(1);
        udm.UserChangeLife(2);
        udm.UserRated();
        udm.UserBuyNoAd();
        udm.UserBuyVipService();
        // Using diamonds or a life sends both a use event and a change event with the negative
        // amount.
        var expected = new (UserDataEvent, object)[] { (UserDataEvent.USER_DELEGATE_FIRST_ADD, null),
            (UserDataEvent.USER_DIAMOND_CHANGED, 5), (UserDataEvent.USER_USE_DIAMOND, -2), (UserDataEvent.USER_DIAMOND_CHANGED, -2),
            (UserDataEvent.USER_MUSIC_CHANGED, 3), (UserDataEvent.USER_USE_LIFE, -1), (UserDataEvent.USER_LIFE_CHANGED, -1),
            (UserDataEvent.USER_LIFE_CHANGED, 2), (UserDataEvent.USER_DID_RATED, null), (UserDataEvent.USER_DID_BUY_NO_AD, null),
            (UserDataEvent.USER_DID_BUY_VIP_SERVICE, null) };
        // Events are compared as sorted strings, so which events came matters, not their order.
        Assert.Equal(expected.Select(e => e.ToString()).OrderBy(s => s), rec.Events.Select(e => e.ToString()).OrderBy(s => s));
        // 5 − 2 diamonds, 3 music, and the default lives − 1 + 2.
        Assert.Equal((3, 3, Constant.USER_DEFAULT_LIFE + 1), (user.Diamond, user.Music, user.Life));
        Assert.True(udm.DidUserRated() && udm.DidUserBuyNoAd() && udm.DidUserBuyVipService());
        udm.RemoveDelegate(rec);
        udm.UserChangeDiamond(1);
        // After RemoveDelegate the change of 1 adds no event.
        Assert.Equal(expected.Length, rec.Events.Count);
    }

    [Fact]
    public void ASecondRunLoadsWhatWasSavedAndRefillsTheLivesOfTheTimeAway()
    {
        bool isNew = false, ranking = false;
        udm.UserChangeDiamond(7);
        udm.UserChangeExp(200);
        udm.UserPlaySong("229", 2, 345, ref isNew, ref ranking);
        udm.UserLikeSong("231");
        udm.UserPlayMasterChallenge(4.5f);
        udm.UserFirstLogin();
        user.Life = 10;
        user.RewindLifeTime = SecondsAgo(DateTime.Now.Ticks, 3 * Constant.TIME_TO_REWIND_A_LIFE + 20);
        // The saved files in persistentDataPath are what the next run copies and reads.
        udm.SaveUserData();

        // The next run: the saved files in a new data folder, read by a new manager's Awake.
        string old = Application.persistentDataPath, dir = Directory.CreateTempSubdirectory("game-tests").FullName;
        foreach (var f in Directory.GetFiles(old)) File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
        // The new manager reads from GAME_DATA_PATH while it wakes in Host.Place; the finally puts
        // the old path back right after.
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
        var root = Host.CreatePrefab("Next run");
        var next = root.AddComponent<UserDataManager>();
        try { Host.Place(root); }
        finally { Environment.SetEnvironmentVariable("GAME_DATA_PATH", old); }
        root.SetActive(false);                  // kept aside, never destroyed (that would end every Singleton)
        UnityEngine.Object.DontDestroyOnLoad(root);

        var u = next.User;
        Assert.NotSame(user, u);
        // 200 exp at level 1 gives level 2 with 200 − EXPToLevelUp(1) left, and three steps and 20
        // s away refill 3 lives: 10 + 3 = 13.
        Assert.Equal((7, 2, 200 - GMath.EXPToLevelUp(1), 13), (u.Diamond, u.Level, u.Exp, u.Life));
        var record = Assert.Single(u.SongRecords);
        Assert.Equal(("229", 2, 345), (record.SongID, record.PlayedLevel, record.BestScore));
        Assert.Equal(new[] { "231" }, u.FavouriteSongIDs);
        Assert.Equal(4.5f, u.BestMasterChallenge);
        Assert.True(u.FBFirstLogin);
    }
}
