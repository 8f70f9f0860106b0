/*
 * Facebook login panel. It shows the first-login view until the first login is recorded, or the
 * regular view after that. After a successful login it grants the login diamonds once and disables
 * the scene's EventSystem. After a one-second wait it resets the saved tab to home and calls
 * NFader.DoFade_GameUIScene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using Facebook.Unity;

public class GameUIFBLogin : MonoBehaviour
{
    public RectTransform FirstLogin;
    public RectTransform Login;

    public UnityEngine.UI.Text LoginAward;

	void Start ()
    {
        UpdateInfo();
	}

    void UpdateInfo ()
    {
        if(Singleton<UserDataManager>.Instance.DidUserFirstLogin())
        {
            FirstLogin.gameObject.SetActive(false);
            Login.gameObject.SetActive(true);
        }
        else
        {
            FirstLogin.gameObject.SetActive(true);
            Login.gameObject.SetActive(false);
        }

        // The award label is set in both states from the same constant.
        LoginAward.text = "x " + Constant.FB_LOGIN_DIAMOND;
    }
	
	void Update ()
    {
	
	}

    public void OnLoginClick ()
    {
        FBManager.Login(delegate () 
                            {
                                if (FBManager.IsLoggedIn())
                                {

                                    Debug.Log ("Hello, logged in, now request data");
                                    // The grant depends only on the first-login flag, so later
                                    // logins give no diamonds.
                                    if(!Singleton<UserDataManager>.Instance.DidUserFirstLogin())
                                    {
                                        Singleton<UserDataManager>.Instance.UserChangeDiamond(Constant.FB_LOGIN_DIAMOND);
                                        Singleton<SoundManager>.Instance.PlaySoundName_Other_Diamond();

                                        Singleton<UserDataManager>.Instance.UserFirstLogin();
                                    }

                                    // With the EventSystem disabled, the UI takes no input during
                                    // the wait before the fade.
                                    if(GameObject.Find("EventSystem") != null)
                                    {
                                        GameObject.Find("EventSystem").SetActive(false);
                                    }

                                    // The login callback can arrive after this panel is destroyed,
                                    // so the coroutine starts only if it still exists.
                                    if(this != null && gameObject != null)
                                    {
                                        StartCoroutine(WaitAndGo());
                                    }

                                    // Runs alongside the wait and fade; its result is only logged.
                                    FBManager.RequestForMe(delegate (FBUser me)
                                    {
                                        if(me != null)
                                        {
                                            Debug.Log ("Get user info: " + me.ID + " - " + me.Name + " - " + me.UserImage);
                                        }
                                        else
                                        {
                                            Debug.Log ("Get user info failed");
                                        }
                                    });
                                }
                                else 
                                {
                                    Debug.Log ("Opps, log in failed");
                                }
        });
    }

    IEnumerator WaitAndGo ()
    {
        yield return new WaitForSeconds(1f);
        // Resets the saved tab so the home tab opens the next time GameUI.Start runs.
        GameUI.LastSessionIndex = 0;
        NFader.DoFade_GameUIScene();
    }
}
