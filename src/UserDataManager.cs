using System;
using System.Collections.Generic;
using UnityEngine;

public enum UserDataEvent
{
	USER_DELEGATE_FIRST_ADD,
	USER_EXP_CHANGED,
	USER_LEVEL_CHANGED,
	USER_DIAMOND_CHANGED,
	USER_MUSIC_CHANGED,
	USER_LIFE_CHANGED,
	USER_TIME_REWIND_LIFE_CHANGED,
	USER_USE_LIFE,
	USER_USE_DIAMOND,
	USER_REWIND_LIFE,
	USER_DID_BUY_VIP_SERVICE,
	USER_DID_BUY_NO_AD,
	USER_DID_RATED,
	USER_DID_RECEIVE_DAILY_REWARD,
	USER_UNLOCK_SONG,
	USER_LIKE_OR_UNLIKE_SONG,
	USER_WATCH_VIDEO_TO_UNLOCK_SONG
}

public enum DailyRewardType
{
	DIAMOND,
	LIFE,
	MUSIC
}

/// <summary>
/// Value is the int change for the counters and the song ID for the song events.
/// </summary>
public interface UserDataDelegate
{
	void OnUserDataChanged(UserDataEvent uEvent, object value);
}

[Serializable]
public class DailyReward
{
	public DailyRewardType code;
	public int value;
}

/// <summary>
/// Saved as JSON, so everything kept is a public field. Days are DateTime.Today ticks.
/// </summary>
[Serializable]
public class User
{
	[Serializable]
	public class SongRecord
	{
		public string SongID;
		public int PlayedLevel;
		public int BestScore;
	}

	[Serializable]
	public class VideoRecord
	{
		public string SongID;
		public int VideoCount;
	}

	public int Level = 1;
	public int Exp = 0;
	public int Life = Constant.USER_DEFAULT_LIFE;
	public int Music = 0;
	public int Diamond = 0;
	public string LastSongID = Constant.DEFAULT_SONG_ID;

	public float BestBeginnerChallenge = 0;
	public float BestSkilledChallenge = 0;
	public float BestMasterChallenge = 0;

	public List<SongRecord> SongRecords = new List<SongRecord>();
	public List<VideoRecord> VideoRecords = new List<VideoRecord>();
	public List<string> FavouriteSongIDs = new List<string>();

	/// <summary>
	/// When the current life refill countdown began (DateTime ticks); counts only below the free cap.
	/// </summary>
	public long RewindLifeTime = DateTime.Now.Ticks;

	public bool Rated = false;
	public bool BoughtNoAd = false;
	public bool BoughtVipService = false;
	public bool FBFirstLogin = false;
	public long FBInviteDay = 0;

	public DailyReward TodayReward;
	public long TodayRewardDay = 0;
	public long ReceivedRewardDay = 0;
}

/// <summary>
/// Keeps the user in PlayerPrefs, saved after every change, and tells every delegate about each
/// change. Lives below USER_MAX_FREE_LIFE come back one per TIME_TO_REWIND_A_LIFE seconds of real
/// time, also while the game is closed.
/// </summary>
public class UserDataManager : Singleton<UserDataManager>
{
	private static string USER_DATA_KEY = "USER_DATA_KEY";

	private User user;
	public User User { get { return user; } }

	private int secondRetainToRewindLife = 0;
	public int SecondRetainToRewindLife { get { return secondRetainToRewindLife; } }

	private List<UserDataDelegate> Delegates = new List<UserDataDelegate>();

	void Awake()
	{
		string json = PlayerPrefs.GetString(USER_DATA_KEY, string.Empty);
		if (string.IsNullOrEmpty(json))
			user = new User();
		else
			user = JsonUtility.FromJson<User>(json);

		// Lives earned while the game was closed come back at once.
		UpdateRewindLife();
	}

	void Update()
	{
		UpdateRewindLife();
	}

	public void Init()
	{

	}

	public void SaveUserData()
	{
		PlayerPrefs.SetString(USER_DATA_KEY, JsonUtility.ToJson(user));
		PlayerPrefs.Save();
	}

	#region Delegates
	public void AddDelegate(UserDataDelegate del)
	{
		if (!Delegates.Contains(del) && del != null)
		{
			Delegates.Add(del);
			del.OnUserDataChanged(UserDataEvent.USER_DELEGATE_FIRST_ADD, null);
		}
	}

	public void RemoveDelegate(UserDataDelegate del)
	{
		if (Delegates.Contains(del))
		{
			Delegates.Remove(del);
		}
	}

	/// <summary>
	/// Goes over a copy, so delegates may add or remove delegates while handling the event.
	/// </summary>
	void BroadcastDelegates(UserDataEvent uEvent, object value)
	{
		foreach (var del in new List<UserDataDelegate>(Delegates))
		{
			if (del != null)
				del.OnUserDataChanged(uEvent, value);
		}
	}
	#endregion

	#region Life
	/// <summary>
	/// One life per full TIME_TO_REWIND_A_LIFE since RewindLifeTime, up to the free cap; the
	/// countdown goes on from the last life given.
	/// </summary>
	void UpdateRewindLife()
	{
		int seconds = 0;
		if (user.Life < Constant.USER_MAX_FREE_LIFE)
		{
			int passed = (int)(DateTime.Now - new DateTime(user.RewindLifeTime)).TotalSeconds;
			int lives = Mathf.Min(passed / Constant.TIME_TO_REWIND_A_LIFE, Constant.USER_MAX_FREE_LIFE - user.Life);
			for (int i = 0; i < lives; i++)
			{
				user.Life++;
				user.RewindLifeTime += TimeSpan.TicksPerSecond * Constant.TIME_TO_REWIND_A_LIFE;
				BroadcastDelegates(UserDataEvent.USER_LIFE_CHANGED, 1);
				BroadcastDelegates(UserDataEvent.USER_REWIND_LIFE, 1);
			}
			if (lives > 0)
				SaveUserData();
			if (user.Life < Constant.USER_MAX_FREE_LIFE)
				seconds = Constant.TIME_TO_REWIND_A_LIFE - passed % Constant.TIME_TO_REWIND_A_LIFE;
		}

		if (seconds != secondRetainToRewindLife)
		{
			secondRetainToRewindLife = seconds;
			BroadcastDelegates(UserDataEvent.USER_TIME_REWIND_LIFE_CHANGED, seconds);
		}
	}

	void ChangeLife(int delta)
	{
		// The countdown starts when lives first fall below the free cap.
		if (user.Life >= Constant.USER_MAX_FREE_LIFE && user.Life + delta < Constant.USER_MAX_FREE_LIFE)
			user.RewindLifeTime = DateTime.Now.Ticks;
		user.Life += delta;
	}

	public void UserChangeLife(int delta)
	{
		ChangeLife(delta);
		SaveUserData();
		BroadcastDelegates(UserDataEvent.USER_LIFE_CHANGED, delta);
	}

	public void UserUseLife(int life)
	{
		ChangeLife(-life);
		SaveUserData();
		BroadcastDelegates(UserDataEvent.USER_USE_LIFE, -life);
		BroadcastDelegates(UserDataEvent.USER_LIFE_CHANGED, -life);
	}
	#endregion

	#region Music, diamond, experience
	public void UserChangeMusic(int delta)
	{
		user.Music += delta;
		SaveUserData();
		BroadcastDelegates(UserDataEvent.USER_MUSIC_CHANGED, delta);
	}

	public void UserChangeDiamond(int delta)
	{
		user.Diamond += delta;
		SaveUserData();
		BroadcastDelegates(UserDataEvent.USER_DIAMOND_CHANGED, delta);
	}

	public void UserUseDiamond(int diamond)
	{
		user.Diamond -= diamond;
		SaveUserData();
		BroadcastDelegates(UserDataEvent.USER_USE_DIAMOND, -diamond);
		BroadcastDelegates(UserDataEvent.USER_DIAMOND_CHANGED, -diamond);
	}

	/// <summary>
	/// Returns true when at least one level was gained. Exp counts toward the current level only.
	/// </summary>
	public bool UserChangeExp(int exp)
	{
		int oldLevel = user.Level;
		user.Exp += exp;
		while (user.Level < Constant.USER_MAX_LEVEL && user.Exp >= GMath.EXPToLevelUp(user.Level))
		{
			user.Exp -= GMath.EXPToLevelUp(user.Level);
			user.Level++;
		}
		SaveUserData();

		BroadcastDelegates(UserDataEvent.USER_EXP_CHANGED, exp);
		if (user.Level > oldLevel)
			BroadcastDelegates(UserDataEvent.USER_LEVEL_CHANGED, user.Level - oldLevel);
		return user.Level > oldLevel;
	}
	#endregion

	#region Flags
	public void UserRated()
	{
		user.Rated = true;
		SaveUserData();
		BroadcastDelegates(UserDataEvent.USER_DID_RATED, null);
	}

	public bool DidUserRated()
	{
		return user.Rated;
	}

	public void UserBuyNoAd()
	{
		user.BoughtNoAd = true;
		SaveUserData();
		BroadcastDelegates(UserDataEvent.USER_DID_BUY_NO_AD, null);
	}

	public bool DidUserBuyNoAd()
	{
		return user.BoughtNoAd;
	}

	public void UserBuyVipService()
	{
		user.BoughtVipService = true;
		SaveUserData();
		BroadcastDelegates(UserDataEvent.USER_DID_BUY_VIP_SERVICE, null);
	}

	public bool DidUserBuyVipService()
	{
		return user.BoughtVipService;
	}

	public bool DidUserFirstLogin()
	{
		return user.FBFirstLogin;
	}

	public void UserFirstLogin()
	{
		user.FBFirstLogin = true;
		SaveUserData();
	}

	public bool DidUserInviteFBFriendsToday()
	{
		return user.FBInviteDay == DateTime.Today.Ticks;
	}

	public void UserInviteFbFriendsToday()
	{
		user.FBInviteDay = DateTime.Today.Ticks;
		SaveUserData();
	}
	#endregion

	#region Daily reward
	public bool DoesUserReceiveDailyReward()
	{
		return user.ReceivedRewardDay == DateTime.Today.Ticks;
	}

	/// <summary>
	/// Made once a day within the gift tile ranges, then kept until the day changes.
	/// </summary>
	public DailyReward UserTodayReward()
	{
		if (user.TodayReward == null || user.TodayRewardDay != DateTime.Today.Ticks)
		{
			DailyReward reward = new DailyReward();
			reward.code = (DailyRewardType)UnityEngine.Random.Range(0, 3);
			if (reward.code == DailyRewardType.DIAMOND)
				reward.value = UnityEngine.Random.Range(Constant.GIFT_TILE_DIAMOND_MIN, Constant.GIFT_TILE_DIAMOND_MAX + 1);
			else if (reward.code == DailyRewardType.LIFE)
				reward.value = UnityEngine.Random.Range(Constant.GIFT_TILE_LIFE_MIN, Constant.GIFT_TILE_LIFE_MAX + 1);
			else
				reward.value = UnityEngine.Random.Range(Constant.GIFT_TILE_BIG_MUSIC_MIN, Constant.GIFT_TILE_BIG_MUSIC_MAX + 1);

			user.TodayReward = reward;
			user.TodayRewardDay = DateTime.Today.Ticks;
			SaveUserData();
		}
		return user.TodayReward;
	}

	public void UserReceivedDailyReward(DailyReward reward)
	{
		user.ReceivedRewardDay = DateTime.Today.Ticks;
		if (reward.code == DailyRewardType.DIAMOND)
			UserChangeDiamond(reward.value);
		else if (reward.code == DailyRewardType.LIFE)
			UserChangeLife(reward.value);
		else
			UserChangeMusic(reward.value);
		BroadcastDelegates(UserDataEvent.USER_DID_RECEIVE_DAILY_REWARD, reward.value);
	}
	#endregion

	#region Challenges
	public float BeginnerWorldRecord()
	{
		return Mathf.Max(Constant.BEGINNER_WORLD_RECORD, user.BestBeginnerChallenge);
	}

	public float SkilledWorldRecord()
	{
		return Mathf.Max(Constant.SKILLED_WORLD_RECORD, user.BestSkilledChallenge);
	}

	public float MasterWorldRecord()
	{
		return Mathf.Max(Constant.MASTER_WORLD_RECORD, user.BestMasterChallenge);
	}

	public bool UserPlayBeginnerChallenge(float tps)
	{
		return PlayChallenge(ref user.BestBeginnerChallenge, tps);
	}

	public bool UserPlaySkilledChallenge(float tps)
	{
		return PlayChallenge(ref user.BestSkilledChallenge, tps);
	}

	public bool UserPlayMasterChallenge(float tps)
	{
		return PlayChallenge(ref user.BestMasterChallenge, tps);
	}

	/// <summary>
	/// Keeps the best taps per second; true only when it was beaten.
	/// </summary>
	bool PlayChallenge(ref float best, float tps)
	{
		if (tps <= best)
			return false;
		best = tps;
		SaveUserData();
		return true;
	}
	#endregion

	#region Songs
	User.SongRecord SongRecordOf(string songID)
	{
		User.SongRecord record = user.SongRecords.Find(x => x.SongID == songID);
		if (record == null)
		{
			record = new User.SongRecord();
			record.SongID = songID;
			user.SongRecords.Add(record);
		}
		return record;
	}

	/// <summary>
	/// BestScore and PlayedLevel only rise; a better score is both a new record and a ranking
	/// update.
	/// </summary>
	public void UserPlaySong(string songID, int level, int score, ref bool isNewRecord, ref bool isUpdateRanking)
	{
		User.SongRecord record = SongRecordOf(songID);
		isNewRecord = score > record.BestScore;
		isUpdateRanking = isNewRecord;
		record.BestScore = Mathf.Max(record.BestScore, score);
		record.PlayedLevel = Mathf.Max(record.PlayedLevel, level);
		SaveUserData();
	}

	/// <summary>
	/// A record (level 0, score 0) is what marks a song as owned.
	/// </summary>
	public void UserUnlockSong(string songID)
	{
		SongRecordOf(songID);
		SaveUserData();
		BroadcastDelegates(UserDataEvent.USER_UNLOCK_SONG, songID);
	}

	public void UserWatchVideoToUnlockSong(string songID)
	{
		User.VideoRecord record = user.VideoRecords.Find(x => x.SongID == songID);
		if (record == null)
		{
			record = new User.VideoRecord();
			record.SongID = songID;
			user.VideoRecords.Add(record);
		}
		record.VideoCount++;
		SaveUserData();
		BroadcastDelegates(UserDataEvent.USER_WATCH_VIDEO_TO_UNLOCK_SONG, songID);

		SongTable.Row row = Singleton<LCDataManager>.Instance.SongTable.RowList.Find(x => x.SongID == songID);
		if (row != null && record.VideoCount >= row.VideoToUnlock)
			UserUnlockSong(songID);
	}

	public void UserLikeSong(string songID)
	{
		if (!user.FavouriteSongIDs.Contains(songID))
			user.FavouriteSongIDs.Add(songID);
		SaveUserData();
		BroadcastDelegates(UserDataEvent.USER_LIKE_OR_UNLIKE_SONG, songID);
	}

	public void UserDislikeSong(string songID)
	{
		user.FavouriteSongIDs.Remove(songID);
		SaveUserData();
		BroadcastDelegates(UserDataEvent.USER_LIKE_OR_UNLIKE_SONG, songID);
	}
	#endregion
}
