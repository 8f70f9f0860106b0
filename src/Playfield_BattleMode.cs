/*
 * Runs a battle round against opponents that are simulated locally in OLUsers. Awake picks a
 * random song and fills OLUsers if it was not set up beforehand. It then decides by chance whether
 * the local player will win and starts coroutines that raise opponent scores and end some
 * opponents' matches after random delays. CheckUserStats makes the last user who is still
 * unfinished the winner, and shows the win panel if that user is Me. A countdown coroutine makes
 * Me lose if play never starts.
 */
using UnityEngine;
using UniRx;
using System.Collections.Generic;
using System.Collections;
using System;
using Spine.Unity;
using GameDataEditor;

public class Playfield_BattleMode : Playfield {

	public OLBar TheOLBar;

	bool WillMeWin;
	OLUser Me;

	public StartSpaceBattleMode StartSpace;

	/// <summary>
	/// This is static, so it can be filled before the scene's Awake, which rebuilds it unless it
	/// holds exactly ONLINE_MAX_USERS entries.
	/// </summary>
	public static List<OLUser> OLUsers = null;

	public NMultiLanguageUIText GoText;
	public BattleLoseOverPanel LosePanel;
	public BattleWinOverPanel WinPanel;

	protected override void Awake() {
		base.Awake();
		Playfield.SONGID = Singleton<LCDataManager>.Instance.SongTable.RowList[UnityEngine.Random.Range(0, 
				Singleton<LCDataManager>.Instance.SongTable.RowList.Count)].SongID.ToString();
		Playfield.GAMEMODE = GameMode.BattleMode;

		if (null == OLUsers || OLUsers.Count != Constant.ONLINE_MAX_USERS) {
			Debug.LogWarning("Wrong logic, or in test mode, generate random users and user of me, because it's not setup");
			OLUsers = new List<OLUser>();
			int myIndex =  UnityEngine.Random.Range(0, Constant.ONLINE_MAX_USERS);
			List<string> names = new List<string>();
			for (int i = 0; i < Constant.ONLINE_MAX_USERS ; ++i) {
				if (myIndex == i) {
					OLUsers.Add(Singleton<OLUserManager>.Instance.UserOfMe());
				} else {
					// This only exits once RandomUser returns a name not already taken, which
					// keeps opponent names distinct.
					while(true) {
						OLUser rUser = Singleton<OLUserManager>.Instance.RandomUser();
						if (!names.Contains(rUser.OLName)) {
							OLUsers.Add(rUser);
							names.Add(rUser.OLName);
							break;
						}
					}
				}
			}
		}

		// bool.CompareTo orders false before true, so negating it puts the user with IsMe first.
		OLUsers.Sort((x, y) => {
			return -1 * x.IsMe.CompareTo(y.IsMe);
		});

		// Range(0,100) on ints yields 0 to 99. With a percent of 30, the 31 values from 0 to 30
		// pass, giving a 31% chance.
		if (UnityEngine.Random.Range(0, 100) <= Constant.ONLINE_WIN_PERCENT) {
			WillMeWin = true;
		} else {
			WillMeWin = false;
		}
		Debug.Log("-------------------------- Will me win: " + WillMeWin);

		string found = "Found users: \n";
		foreach(OLUser x in OLUsers) {
			x.Score = 0;
			found += x.OLName + "\n";
			if (!x.IsMe) {
				StartCoroutine(CheatingScoreProcess(x));
			} else {
				Me = x;
			}
			x.CurrentState = OLUserState.Waiting;
		}
		Debug.Log(found);

		List<OLUser> oppUsers = new List<OLUser>();
		oppUsers.AddRange(OLUsers);
		oppUsers.Remove(Me);

		// On a win, every opponent is scheduled to lose, so Me ends as the last unfinished user.
		// Otherwise Range(0, MAX-1) picks 0 to MAX-2 opponents, so with 4 users at most 2 of 3
		// lose and at least one remains.
		if (WillMeWin) {
			foreach(OLUser x in oppUsers) {
				StartCoroutine(CheatingLoseProcess(x, UnityEngine.Random.Range(
					Constant.ONLINE_BATTLE_ME_WIN_CIRCLE_MIN_TIME, Constant.ONLINE_BATTLE_ME_WIN_CIRCLE_MAX_TIME)));
			}
		} else {
			oppUsers = GMath.RandomSelectedOLUserFromList(oppUsers, UnityEngine.Random.Range(0, Constant.ONLINE_MAX_USERS - 1));
			foreach(OLUser x in oppUsers) {
				StartCoroutine(CheatingLoseProcess(x, UnityEngine.Random.Range(
					Constant.ONLINE_BATTLE_ME_WIN_CIRCLE_MIN_TIME, Constant.ONLINE_BATTLE_ME_WIN_CIRCLE_MAX_TIME)));
			}
		}

		TheOLBar.SetupWithUsers(OLUsers);

		StartCoroutine(CheckingMePlayed());

		GoText.gameObject.SetActive(true);
	}

	/// <summary>
	/// UI process when wait to start
	/// </summary>	
	protected override void UIWaitToStart() {
		SingletonMono<GameEffect>.Instance.SetTopScore(0);
		StartSpace.SetupWithSongIDInBattleMode(Playfield.SONGID);
	}

	IEnumerator CheckingMePlayed() {
		// Counts down one displayed number per second, starting from the maximum waiting time.
		int i = (int) Constant.ONLINE_BATTLE_MAX_WAITING_TIME;
		while(i > 0) {
			GoText.SetMultiLanguageValues(new string[]{i.ToString()});
			yield return new UnityEngine.WaitForSeconds(1);
			--i;
		}
		// This path applies only if the game never started. ForceGameOver sets the state to Over,
		// so GameOver's guard does not run a second time.
		if (CurrentState == GameState.Waiting
			&& Me.CurrentState == OLUserState.Waiting) {
			GoText.gameObject.SetActive(false);
			ForceGameOver();
			Me.CurrentState = OLUserState.Lose;
			CheckUserStats();
			DidMeLose();

			Singleton<SoundManager>.Instance.PlaySoundName_Other_FailTiles();

			GameOverPanelFlow();
		}
	}

	IEnumerator CheatingLoseProcess(OLUser user, float time) {
		yield return new UnityEngine.WaitForSeconds(time);
		// A destroyed Unity object compares equal to null, so this skips the work after the
		// playfield is gone. An opponent who is still Waiting does not lose here.
		if (null != this && null != this.gameObject
			&& user.CurrentState == OLUserState.Playing) {
			Debug.Log(user.OLName + " end match");
			user.CurrentState = OLUserState.Lose;
			CheckUserStats();
		}
	}

	IEnumerator CheatingScoreProcess(OLUser user) {
		// The float range makes each opponent start before the countdown ends.
		yield return new UnityEngine.WaitForSeconds(UnityEngine.Random.Range(
			0, Constant.ONLINE_BATTLE_MAX_WAITING_TIME - 1));
		user.CurrentState = OLUserState.Playing;
		Debug.Log(user.OLName + " played");
		float preTime = 0f;
		float bas = UnityEngine.Random.Range(0.9f, 1.2f);
		while(null != this && null != this.gameObject
			&& user.CurrentState == OLUserState.Playing) {
			// For example, TPS 5, preTime 0.4 and bas 1.0 give 2 plus 0 to 1.5, truncated to 2 or
			// 3. On the first pass preTime is 0, so only the random part counts.
			if (TPS > 0) {
				user.Score += (int)(TPS * preTime * bas + UnityEngine.Random.Range(0, 1.5f));
			} else {
				user.Score += (int)UnityEngine.Random.Range(1f, 4f);
			}
			preTime = UnityEngine.Random.Range(0.25f, 0.5f);
			yield return new UnityEngine.WaitForSeconds(preTime);
		}
	}

	void CheckUserStats() {
		int numOfDone = 0;
		OLUser lastUser = null;
		foreach(OLUser x in OLUsers) {
			if (x.CurrentState == OLUserState.Lose || x.CurrentState == OLUserState.Win) {
				++numOfDone;
			} else {
				lastUser = x;
			}
		}
		// When all but one user are finished, lastUser is that remaining user and is declared the
		// winner.
		if (numOfDone == OLUsers.Count -1) {
			lastUser.CurrentState = OLUserState.Win;
			if (lastUser == Me) {
				DidMeWin();
			}
		}
	}

	void ForceGameOver() {
		CurrentState = GameState.Over;
		foreach(PianoTile x in CurrentPianoTiles) {
			// IsSubclassOf is false for the exact PianoTile type, so only derived tiles match
			// here.
			if (x.GetType().IsSubclassOf(typeof(PianoTile))) {
				x.SetUserInteractive(false);
			}
			if (x.GetType() == typeof(PianoStartTile)) {
				x.SetUserInteractive(false);
			}
			if (x.GetType() == typeof(PianoSoundTileShort)) {
				x.SetUserInteractive(false);
			}
			if (x.GetType() == typeof(PianoSoundTileDouble)) {
				x.SetUserInteractive(false);
			}
			if (x.GetType() == typeof(PianoSoundTileLong)) {
				// A long tile is touched only while it is pressed, and its pressing is stopped.
				if (((PianoSoundTileLong)x).IsPressing) {
					x.SetUserInteractive(false);
					((PianoSoundTileLong)x).StopPressing(true);
				}
			}
		}
	}

	void DidMeWin() {
		Debug.Log("Did me Win");
		ForceGameOver();

		WinPanelFlow();
	}

	/// <summary>
	/// This only logs; the lose panel comes from GameOverPanelFlow or from the countdown path.
	/// </summary>
	void DidMeLose() {
		Debug.Log("Did me Lose");
	}

	/// <summary>
	/// Do when handle paragraph breaker, with this mode, there is no music change between paragraph and other paragraph
	/// </summary>
	/// <param name="breaker">Breaker.</param>
	protected override void HandleParagraphBreaker(BreakPara breaker) {
		base.HandleParagraphBreaker(breaker);
	}

	/// <summary>
	/// Do when handle song breaker, this mode always play song one 
	/// </summary>
	/// <param name="breaker">Breaker.</param>
	protected override void HandleSongBreaker(BreakSong breaker) {
		// Reschedules the current song from the current period and queues MAX_TILE_IN_PLAYSCENE
		// tiles before the base handler runs.
		ScheduleGScoreWithSong(CurrentSong, CurrentSchedulingPeriod);
		for (int i = 0; i < Constant.MAX_TILE_IN_PLAYSCENE; ++i) {
			PushTile();
		}

		base.HandleSongBreaker(breaker);
	}

	/// <summary>
	/// Update down-speed, increase depend on song beat
	/// </summary>
	protected override void UpdateSpeed() {
		// The speed scale grows by ALPHA per second of frame time with no cap, so play keeps
		// speeding up.
		SetupSpeedScale(ScrollDownSpeedScale + Constant.BATTLE_MODE_SPEED_SCALE_ALPHA * Time.deltaTime);
	}

	protected override void UpdateUI() {
		if (null != StartSpace) {
			// Removes the start area once its top edge falls below the sound checker's y.
			if (transform.InverseTransformPoint(StartSpace.GetComponent<RectTransform>().position).y + StartSpace.GetComponent<RectTransform>().rect.height < NodeSoundCheckerPosition.y) {
				GameObject.Destroy(StartSpace.gameObject);
				StartSpace = null;
			}
		}
	}
		
	public override void StartGame() {
		// Once the countdown has made Me lose, a late start is ignored.
		if (Me.CurrentState != OLUserState.Waiting) {
			return;
		}
		base.StartGame();
		Me.CurrentState = OLUserState.Playing;
		GoText.gameObject.SetActive(false);
	}

	protected override void GameOver() {
		if (CurrentState != GameState.Playing) {
			return;
		}

		base.GameOver();
		Me.CurrentState = OLUserState.Lose;
		CheckUserStats();
		DidMeLose();
	}

	protected override void GameOverPanelFlow() {
		BattleLoseOverPanel panel = Instantiate(LosePanel);
		panel.transform.SetParent(this.transform, false);
		panel.transform.localPosition = Vector3.zero;
	}

	protected void WinPanelFlow() {
		BattleWinOverPanel panel = Instantiate(WinPanel);
		panel.transform.SetParent(this.transform, false);
		panel.transform.localPosition = Vector3.zero;
		panel.SetupWithUsers(OLUsers);
	}
		
	public override void UserGetSmallScore(int score, bool lastTile) {
		UserScore += score;
		SingletonMono<GameEffect>.Instance.EffectUserSmallScore(UserScore);
		// Mirrors the score into Me so the bar and the win panel rank the local player alongside
		// the opponents.
		Me.Score = UserScore;
	}

	public override void UserGetBigScore(int score, bool lastTile) {
		UserScore += score;
		SingletonMono<GameEffect>.Instance.EffectUserBigScore(UserScore);
		Me.Score = UserScore;
	}

	protected override void GenerateShortTile(GSongScore score, float baseBeat, float period, bool lastTile) {
		GenerateShortTileNoneGiftTile(score, baseBeat, period, lastTile); //no gift tile
	}
}
