/*
 * Runs the startup loading screen. After a short wait it initializes the shared managers and keeps
 * the screen up for at least INTRO_DELAY. It then preloads music and fades to the first-song
 * screen on a first launch or to the main UI otherwise.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameUIIntro : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
        Input.multiTouchEnabled = false;
        StartCoroutine(Loading());
    }

	// Update is called once per frame
	void Update ()
	{
	}

    IEnumerator Loading()
    {
        yield return new WaitForSeconds(0.5f);
        // Timing starts after the initial 0.5 s wait, so that wait does not count toward
        // INTRO_DELAY.
        System.DateTime beginTime = System.DateTime.Now;

		
		Singleton<IAPManager>.Instance.Init();
		InhouseSDK.Instance.Init();
        Singleton<MusicRSManager>.Instance.Init();
		Singleton<LCDataManager>.Instance.Init();
		Singleton<UserDataManager>.Instance.Init();

		Singleton<SoundManager>.Instance.Init();

		Singleton<OLUserManager>.Instance.Init();
		Singleton<NLANG>.Instance.Init();

        yield return new WaitForSeconds(0.1f);

        System.DateTime endTime = System.DateTime.Now;
        double dTime = (endTime - beginTime).TotalSeconds;
        // Pads the remaining time: with INTRO_DELAY 2 and 0.3 s elapsed, it waits 1.7 s more.
        if (dTime < Constant.INTRO_DELAY)
        {
            yield return new WaitForSeconds((float)(Constant.INTRO_DELAY - dTime));
        }

		Singleton<SoundManager>.Instance.PreloadMusicSounds();

        // The flag is stored when the first-song fade begins, so that screen is chosen only on the
        // first launch.
        bool _FirstTimeGame = PlayerPrefs.GetInt("FIRST_TIME_PLAY", 0) == 0;

        if (_FirstTimeGame)
        {
            NFader.DoFade_GameUIFirstSong();
            PlayerPrefs.SetInt("FIRST_TIME_PLAY", 1);
        }
        else
        {
            NFader.DoFade_GameUIScene();
        }
    }
}
