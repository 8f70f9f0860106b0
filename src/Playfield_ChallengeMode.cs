using UnityEngine;
using UniRx;
using System.Collections.Generic;
using System.Collections;
using Spine.Unity;
using GameDataEditor;

/// <summary>
/// Challenge mode keeps the same song, speeds up over time and records the best tap rate for each
/// difficulty.
/// </summary>
public class Playfield_ChallengeMode : Playfield {

	public ChallengeOverPanel ChallengeGameOverPanel;

	protected override void Awake() {
		base.Awake();
		// Defaults to beginner difficulty when no mode was chosen before the scene loaded.
		if (Playfield.GAMEMODE == GameMode.None) {
			Playfield.GAMEMODE = GameMode.BeginnerMode;
		}
	}

	public StartSpaceChallengeMode StartSpace;

	/// <summary>
	/// UI process when wait to start
	/// </summary>	
	protected override void UIWaitToStart() {
		SingletonMono<GameEffect>.Instance.SetTopFPS(0);
		StartSpace.SetupWithSongIDInChallengeMode(Playfield.SONGID, Playfield.GAMEMODE);
	}

	/// <summary>
	/// Do when handle paragraph breaker
	/// </summary>
	/// <param name="breaker">Breaker.</param>
	protected override void HandleParagraphBreaker(BreakPara breaker) {
		base.HandleParagraphBreaker(breaker);
	}

	/// <summary>
	/// Do when handle song breaker, song index is passed for mode Challenge, no more other song
	/// </summary>
	/// <param name="breaker">Breaker.</param>
	protected override void HandleSongBreaker(BreakSong breaker) {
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
		// Each difficulty adds its own scale increase per second; any other mode leaves the speed
		// unchanged.
		if (Playfield.GAMEMODE == GameMode.BeginnerMode) {
			SetupSpeedScale(ScrollDownSpeedScale + Constant.BEGINNER_CHALLENGE_SPEED_SCALE_ALPHA * Time.deltaTime);
		} else if (Playfield.GAMEMODE == GameMode.SkilledMode) {
			SetupSpeedScale(ScrollDownSpeedScale + Constant.SKILLED_CHALLENGE_SPEED_SCALE_ALPHA * Time.deltaTime);
		} else if (Playfield.GAMEMODE == GameMode.MasterMode) {
			SetupSpeedScale(ScrollDownSpeedScale + Constant.MASTER_CHALLENGE_SPEED_SCALE_ALPHA * Time.deltaTime);
		}
	}

	protected override void UpdateUI() {
		// The live tap rate is shown in place of a score in this mode.
		SingletonMono<GameEffect>.Instance.SetTopFPS(TPS);

		//move above the sound checker
		if (null != StartSpace) {
			if (transform.InverseTransformPoint(StartSpace.GetComponent<RectTransform>().position).y + StartSpace.GetComponent<RectTransform>().rect.height < NodeSoundCheckerPosition.y) {
				GameObject.Destroy(StartSpace.gameObject);
				StartSpace = null;
			}
		}
	}

	protected override void GameOverPanelFlow() {
		StartCoroutine(WaitAdAndShowChallengeOver());
	}

	/// <summary>
	/// Do when user play a song that it full
	/// </summary>
	/// <param name="score">Score.</param>
	/// <param name="lastTile">Last tile.</param>
	public override void UserGetSmallScore(int score, bool lastTile) {
	}	

	/// <summary>
	/// Do when user play a song that it break and re-linking with another song
	/// Last song play without relinking also use this method
	/// </summary>
	/// <param name="score">Score.</param>
	/// <param name="lastTile">Last tile.</param>
	public override void UserGetBigScore(int score, bool lastTile) {
	}
		
	protected IEnumerator WaitAdAndShowChallengeOver() {
		ShowBigAdFlow();

		// The short wait moves panel creation to a later frame, after the ad flow has been
		// started.
		yield return new WaitForSeconds(0.001f);

		ChallengeOverPanel panel = Instantiate(ChallengeGameOverPanel);
		panel.transform.SetParent(this.transform, false);
		panel.transform.localPosition = Vector3.zero;
		// The best flag comes from the user data manager call for the current difficulty; an
		// unknown mode leaves it false.
		float fps = CalculateTPS();
		bool best = false;

		if (Playfield.GAMEMODE == GameMode.BeginnerMode) {
			best = Singleton<UserDataManager>.Instance.UserPlayBeginnerChallenge(fps);
		} else if (Playfield.GAMEMODE == GameMode.SkilledMode) {
			best = Singleton<UserDataManager>.Instance.UserPlaySkilledChallenge(fps);
		} else if (Playfield.GAMEMODE == GameMode.MasterMode) {
			best = Singleton<UserDataManager>.Instance.UserPlayMasterChallenge(fps);
		} else {
			Debug.LogWarning("Wrong logic, return");
		}

		panel.Setup(Playfield.GAMEMODE, Playfield.SONGID, fps, best);
		NodeContainer.gameObject.SetActive(false);
		yield return null;
	}

	protected override void GenerateShortTile(GSongScore score, float baseBeat, float period, bool lastTile) {
		GenerateShortTileNoneGiftTile(score, baseBeat, period, lastTile); //no gift tile
	}
}
