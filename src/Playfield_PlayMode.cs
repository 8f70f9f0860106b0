using UnityEngine;
using UniRx;
using System.Collections.Generic;
using System.Collections;
using Spine.Unity;
using GameDataEditor;

/// <summary>
/// Endless mode: after the first song comes a rest period with gift tiles, and the speed then
/// climbs with each paragraph.
/// </summary>
public class Playfield_PlayMode : Playfield {

	public OverPanel GameOverPanel;

	public StartSpacePlayMode StartSpace;
	public BackgroundSwitcher BGSwitcher;

	public Playfield_PlayMode() {
	}

	protected override void Awake() {
		base.Awake();
		Playfield.GAMEMODE = GameMode.PlayMode;
	}

	/// <summary>
	/// UI process when wait to start
	/// </summary>	
	protected override void UIWaitToStart() {
		SingletonMono<GameEffect>.Instance.SetTopScore(0);
		Singleton<UserDataManager>.Instance.User.LastSongID = Playfield.SONGID;
		StartSpace.SetupWithSongIDInPlayMode(Playfield.SONGID);
	}

	/// <summary>
	/// Do when handle paragraph breaker
	/// </summary>
	/// <param name="breaker">Breaker.</param>
	protected override void HandleParagraphBreaker(BreakPara breaker) {
		base.HandleParagraphBreaker(breaker);
		//change pattern
		if (breaker.TargetParagraph != null) {
			// Scroll velocity is the period length over the beat time, divided by the paragraph's
			// base beats, so paragraphs with more beats per period scroll slower.
			SetScrollDownVelocity((Constant.PERIOD_LENGTH / CurrentSong.BeatBaseTime) / breaker.TargetParagraph.BaseBeats);
		} 
		SetupSpeedScale(CalculateSpeedScaleDueToParagraphStt(ParagraphStt), true);
		//change song
		if (ParagraphStt > 1) {
			BGSwitcher.SwitchRandomBackground(true);
		}
	}

	/// <summary>
	/// Do when handle song breaker, in this mode, if passed song index = 0, play resting mode to perform a new song
	/// </summary>
	/// <param name="breaker">Breaker.</param>
	protected override void HandleSongBreaker(BreakSong breaker) {
		// Only the first song to finish triggers the rest break; songs that end later go straight
		// on to the next song.
		if (PassedSong == 0) {
			CurrentState = GameState.Resting;
			SingletonMono<GameEffect>.Instance.EffectBonusTime();
			Singleton<SoundManager>.Instance.PlaySoundName_Other_Pass1();
			SetScrollDownVelocity(Constant.GIFT_SCROLLING_SPEED);
			SetupSpeedScale(1f, true);
			ScheduleGiftTileWhenFinishFirstSong(CurrentSchedulingPeriod);

			GenerateRestTile(CurrentSchedulingPeriod, Constant.RESTING_PERIOD * Constant.PERIOD_LENGTH);
			// Runs when play reaches the end of the rest tile: normal speed is restored and the
			// song is scheduled RESTING_PERIOD periods later, after the rest.
			GenerateBreakFunction(CurrentSchedulingPeriod, () => {
				CurrentState = GameState.Playing;
				SetScrollDownVelocity((Constant.PERIOD_LENGTH / CurrentSong.BeatBaseTime) / CurrentSong.Paragraphs[0].BaseBeats);
				SetupSpeedScale(CalculateSpeedScaleDueToParagraphStt(ParagraphStt + 1), true);
				SingletonMono<GameEffect>.Instance.EffectEndlessTile();
				ScheduleGScoreWithSong(CurrentSong, CurrentSchedulingPeriod + Constant.RESTING_PERIOD);
				for (int i = 0; i < Constant.MAX_TILE_IN_PLAYSCENE; ++i) {
					PushTile(); //Queue
				}
			});
		} else {
			SetScrollDownVelocity((Constant.PERIOD_LENGTH / CurrentSong.BeatBaseTime) / CurrentSong.Paragraphs[0].BaseBeats);
			SetupSpeedScale(CalculateSpeedScaleDueToParagraphStt(ParagraphStt + 1), true);
			ScheduleGScoreWithSong(CurrentSong, CurrentSchedulingPeriod);
			for (int i = 0; i < Constant.MAX_TILE_IN_PLAYSCENE; ++i) {
				PushTile(); //Queue
			}
			CurrentState = GameState.Playing;
		}
		base.HandleSongBreaker(breaker);
	}

	/// <summary>
	/// Update down-speed, increase depend on song beat
	/// </summary>
	protected override void UpdateSpeed() {
		// Eases the current scale toward the target by a fraction per frame rather than jumping to
		// it.
		SetupSpeedScale(Mathf.Lerp(ScrollDownSpeedScale,
			ScrollDownTargetSpeedScale, Constant.SCALE_DELTA_CHANGE * Time.deltaTime));
	}

	protected override void UpdateUI() {
		//move above the sound checker
		if (null != StartSpace) {
			if (transform.InverseTransformPoint(StartSpace.GetComponent<RectTransform>().position).y 
				+ StartSpace.GetComponent<RectTransform>().rect.height < NodeSoundCheckerPosition.y) {
				GameObject.Destroy(StartSpace.gameObject);
				StartSpace = null;
			}
		}
	}

	protected override void GameOverPanelFlow() {
		// When the playlist menu is showing, the game fades back to it and no game-over panel is
		// shown.
		if (TPlaylistMenu.SHOWED) {
			NFader.DoFade_TPlaylistScene();
			return;
		}
		StartCoroutine(WaitAdAndShowPlayOver());
	}

	/// <summary>
	/// Do when user play a song that it full
	/// </summary>
	/// <param name="score">Score.</param>
	/// <param name="lastTile">Last tile.</param>
	public override void UserGetSmallScore(int score, bool lastTile) {
		UserScore += score;
		// Experience grows with tap rate: e.g. score 10 at TPS 6 with a milestone of 3 adds 20.
		UserExp += score * TPS / Constant.TPS_MILSTONE_TO_CALCULATE_EXP;
		SingletonMono<GameEffect>.Instance.SetExp(UserExp);
		SingletonMono<GameEffect>.Instance.EffectUserSmallScore(UserScore);
		if (lastTile) {
			SingletonMono<GameEffect>.Instance.GenerateStars(ParagraphStt);
		}
	}	

	/// <summary>
	/// Do when user play a song that it break and re-linking with another song
	/// Last song play without relinking also use this method
	/// </summary>
	/// <param name="score">Score.</param>
	/// <param name="lastTile">Last tile.</param>
	public override void UserGetBigScore(int score, bool lastTile) {
		UserScore += score;
		UserExp += score * TPS / Constant.TPS_MILSTONE_TO_CALCULATE_EXP;
		SingletonMono<GameEffect>.Instance.SetExp(UserExp);
		SingletonMono<GameEffect>.Instance.EffectUserBigScore(UserScore);
		if (lastTile) {
			SingletonMono<GameEffect>.Instance.GenerateStars(ParagraphStt);
		}
	}
		
	IEnumerator WaitAdAndShowPlayOver() {
		ShowBigAdFlow();

		yield return new WaitForSeconds(0.001f);

		OverPanel panel = Instantiate(GameOverPanel);
		panel.transform.SetParent(this.transform, false);
		panel.transform.localPosition = Vector3.zero;
		// ParagraphStt - 1 is passed as the number of paragraphs completed.
		panel.DoFlow(Playfield.SONGID, ParagraphStt - 1, UserScore, (int)UserExp);
		NodeContainer.gameObject.SetActive(false);
		yield return null;
	}

	protected override void GenerateShortTile(GSongScore score, float baseBeat, float period, bool lastTile) {
		GenerateShortTileWithGiftTile(score, baseBeat, period, lastTile);
	}
}
