/*
 * A popup that plays one Song and fills CoreCircle as a progress ring. SetupWithSong must run
 * before Start's open animation ends, because that animation's callback calls Play; setup leaves
 * the panel paused with an empty ring. Pause, resume and replay drive both the song and the local
 * timer. Quit stops playback, closes the popup, destroys it and then calls FinishCallback.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SongPlayerPanel : MonoBehaviour {
	/// <summary>
	/// Multiplies both the song's playback speed and the progress timer, so the ring advances at
	/// the same rate the song is played.
	/// </summary>
	public static float SONG_PLAYER_SPEED_SCALE = 1f;
	public static float DELAY_BEFORE_SONG = 1f;

	public Image CoreCircle;
	public Button PlayButton;
	public Button PauseButton;
	public Text SongNameLabel;

	Song TargetSong;
	bool Paused;
	float CurrentTime;
	float EndTime;
	public UnityEngine.Events.UnityAction FinishCallback;

	void Awake () {
	}

	void Start ()
	{
		PauseButton.gameObject.SetActive(true);
		PlayButton.gameObject.SetActive(false);

		gameObject.GetComponent<AnimateContentPopup>().DoOpenAnim(ContentPopupStyle.DOWN_UP, AnimateContentPopup.DefaultActionTime, ()=>{
			Play();
		});
	}

	void OnDestroy()
	{
	}

	void Update () {
		if(Paused) return;

		// A 120-second song at speed 1 shows a quarter-filled ring after 30 seconds.
		CurrentTime += Time.deltaTime * SONG_PLAYER_SPEED_SCALE;
		CoreCircle.fillAmount = CurrentTime / EndTime;
	}

	public void SetupWithSong(Song song, string songName, UnityEngine.Events.UnityAction callback)
	{
		TargetSong = song;

		if(TargetSong == null)
		{
			CurrentTime = 0f;
			EndTime = 0f;
		}
		else
		{
			CurrentTime = 0f;
			EndTime = TargetSong.LengthInSecond();
			SongNameLabel.text = songName;
		}
		FinishCallback = callback;
		Paused = true;
		CoreCircle.fillAmount = 0f;
	}

	public void OnQuitClick()
	{
		if(TargetSong != null) TargetSong.Stop();
		// Cancels a pending replay so that Play cannot start the song after the panel closes.
		StopAllCoroutines();
		gameObject.GetComponent<AnimateContentPopup>().DoCloseAnim(ContentPopupStyle.UP_DOWN, AnimateContentPopup.DefaultActionTime, ()=>{
			Destroy(gameObject);
			if(FinishCallback != null)
			{
				FinishCallback();
			}
		});
	}

	public void Play()
	{
		if(TargetSong == null)
		{
			Debug.Log("Target song is null");
			return;
		}

		// The song is stopped before Play is called, and the timer and ring are reset to zero to
		// match the restart.
		TargetSong.Stop();
		TargetSong.Play(SONG_PLAYER_SPEED_SCALE);
		Paused = false;
		CurrentTime = 0f;
		EndTime = TargetSong.LengthInSecond();

		CoreCircle.fillAmount = 0f;
		PauseButton.gameObject.SetActive(true);
		PlayButton.gameObject.SetActive(false);
	}

	public void OnPauseClick()
	{
		if(TargetSong == null)
		{
			Debug.Log("Target song is null");
			return;
		}

		TargetSong.Pause();
		Paused = true;

		PauseButton.gameObject.SetActive(false);
		PlayButton.gameObject.SetActive(true);
	}

	public void OnResumeClick()
	{
		if(TargetSong == null)
		{
			Debug.Log("Target song is null");
			return;
		}

		TargetSong.Resume();
		Paused = false;

		PauseButton.gameObject.SetActive(true);
		PlayButton.gameObject.SetActive(false);
	}

	public void OnReplayClick()
	{
		if(TargetSong == null)
		{
			Debug.Log("Target song is null");
			return;
		}

		TargetSong.Stop();

		// Paused holds the ring at zero during the DELAY_BEFORE_SONG wait. StopAllCoroutines
		// cancels any earlier pending replay, so only one Play follows.
		Paused = true;
		CoreCircle.fillAmount = 0f;

		StopAllCoroutines();
		StartCoroutine(WaitAndPlay(DELAY_BEFORE_SONG));
	}

	IEnumerator WaitAndPlay(float seconds)
	{
		yield return new WaitForSeconds(seconds);

		Play();
	}
}
