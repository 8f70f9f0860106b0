/*
 * Song-list menu. Awake initializes the shared managers and the frame rate. Start fills the
 * infinite scroll view with one item per SongTable row and restores the saved scroll position.
 * Each item's buttons call back here by SongID to start the play scene, to open a TPlayPanel test
 * over the hidden menu, or to open a SongPlayerPanel to listen.
 */
using System;
using System.Linq;
using UnityEngine;
using OneP.InfinityScrollView;
using UnityEngine.UI;

using GoogleMobileAds.Api;

public class TPlaylistMenu : SingletonMono<TPlaylistMenu>
{
	public TPlayPanel PlayPanel;
	public SongPlayerPanel PlayerPanel;
	public RectTransform MenuPanel;

	public InfinityScrollView ScrollView;

	public static bool SHOWED = false;

	/// <summary>
	/// Static, so it survives the scene change in OnUserPlaySong; 1.0 is the top of a vertical
	/// ScrollRect.
	/// </summary>
	public static float CURRENT_SCROLL_INDEX = 1.0f;

	static UnityEngine.Events.UnityAction hw;

	/// <summary>
	/// Managers are initialized here, before Start calls SetupData, which reads LCDataManager's
	/// SongTable.
	/// </summary>
	void Awake()
	{
		Input.multiTouchEnabled = false;
		Singleton<IAPManager>.Instance.Init();
		InhouseSDK.Instance.Init();
		Singleton<MusicRSManager>.Instance.Init();
		Singleton<SoundManager>.Instance.Init();
		Singleton<LCDataManager>.Instance.Init();
		Singleton<UserDataManager>.Instance.Init();
		Singleton<OLUserManager>.Instance.Init();
		Singleton<NLANG>.Instance.Init();

		Application.targetFrameRate = Constant.APPLICATION_FRAME_RATE;
	}

	// Use this for initialization
	void Start()
	{
		SHOWED = true;
		SetupData();
	}

	public void SetupData()
	{
		ScrollView.Setup(Singleton<LCDataManager>.Instance.SongTable.RowList.Count);
		ScrollView.GetComponent<ScrollRect>().verticalNormalizedPosition = CURRENT_SCROLL_INDEX;
		ScrollView.InternalReload();
	}

	public void ShowPlayPanel(Song song, string songName)
	{
		SongPlayerPanel panel = Instantiate(PlayerPanel);
		panel.transform.SetParent(this.transform, false);
		panel.SetupWithSong(song, songName, () =>
		{
		});
	}

	public void ShowTestPanel(Song song)
	{
		TPlayPanel panel = Instantiate(PlayPanel);
		panel.transform.SetParent(this.transform, false);

		// The menu stays hidden while the test runs; the callback, invoked from TPlayPanel.Quit,
		// shows it again.
		MenuPanel.gameObject.SetActive(false);
		panel.SetupWithSong(song, () =>
		{
			MenuPanel.gameObject.SetActive(true);
		});
	}

	public void OnUserPlaySong(string songID)
	{
		// songID must be in SongTable; otherwise Find returns null and the log line throws.
		var row = Singleton<LCDataManager>.Instance.SongTable.RowList.Find(x => x.SongID == songID);
		Debug.Log("User play song: " + row.SongName);

		// These static fields carry the choice into the play scene that the fader loads.
		Playfield.SONGID = songID;
		Playfield.GAMEMODE = GameMode.PlayMode;

		// Save scroll position
		CURRENT_SCROLL_INDEX = ScrollView.GetComponent<ScrollRect>().verticalNormalizedPosition;
		NFader.DoFade_PlayScene_PlayMode();
	}

	public void OnUserTestSong(string songID)
	{
		var row = Singleton<LCDataManager>.Instance.SongTable.RowList.Find(x => x.SongID == songID);
		Debug.Log("User play song: " + row.SongName);

		var song = Singleton<MusicRSManager>.Instance.ParsedSongByFileName(row.SongFile);
		ShowTestPanel(song);
	}

	public void OnUserListenSong(string songID)
	{
		var row = Singleton<LCDataManager>.Instance.SongTable.RowList.Find(x => x.SongID == songID);
		Debug.Log("User play song: " + row.SongName);

		var song = Singleton<MusicRSManager>.Instance.ParsedSongByFileName(row.SongFile);
		ShowPlayPanel(song, row.SongName);
	}
}
