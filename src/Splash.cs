/*
 * Startup screen: Awake initializes the app's managers in a fixed order and sets the frame rate.
 * Start then either shows two test buttons, or waits Constant.SPLASH_DELAY seconds and calls
 * NFader.DoFade_GameUIIntro.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Splash : MonoBehaviour
{
    public Button TestSceneButton;
    public Button PlaySceneButton;

    void Awake()
    {
        Input.multiTouchEnabled = false;
        Singleton<IAPManager>.Instance.Init();
        InhouseSDK.Instance.Init();
        Singleton<MusicRSManager>.Instance.Init();
        Singleton<LCDataManager>.Instance.Init();
        Singleton<UserDataManager>.Instance.Init();
        Singleton<OLUserManager>.Instance.Init();
        Singleton<NLANG>.Instance.Init();
        Application.targetFrameRate = Constant.APPLICATION_FRAME_RATE;
    }
    void Start()
    {
        // In test mode the Loading coroutine never starts, so leaving this screen needs a call to
        // OnTestClick or OnPlayClick.
        if (Constant.TEST_MODE)
        {
            TestSceneButton.gameObject.SetActive(true);
            PlaySceneButton.gameObject.SetActive(true);
        }
        else
        {
            TestSceneButton.gameObject.SetActive(false);
            PlaySceneButton.gameObject.SetActive(false);
            StartCoroutine(Loading());
        }
    }

    public void OnTestClick()
    {
        NFader.DoFade_TPlaylistScene();
    }

    public void OnPlayClick()
    {
        NFader.DoFade_GameUIScene();
    }

    IEnumerator Loading()
    {
        yield return new WaitForSeconds(Constant.SPLASH_DELAY);
        NFader.DoFade_GameUIIntro();
    }
}
