/*
 * Fades the screen to black, loads another scene, then fades back in. DoFade creates a named
 * GameObject, and Setup gives it the scene and timings. Awake has already run inside AddComponent,
 * disabling the EventSystem object and marking this object DontDestroyOnLoad. OnGUI then draws a
 * full-screen black overlay on each call and steps Alpha until the fade-in ends and the object
 * destroys itself.
 */
using UnityEngine;

public class NFader : MonoBehaviour {
	string _TargetScene					= string.Empty;
	float _OutTime						= 1f;
	float _InTime						= 1f;

	bool IsFadeIn;
	float Alpha;

	public static void DoFade(string targetScene, float outTime, float inTime)
	{
		GameObject obj			= new GameObject();
		obj.name				= "NFader";
		
		var fader				= obj.AddComponent<NFader>();
		fader.Setup( targetScene, outTime, inTime );
	}


	public static void DoFade_PlayScene_PlayMode()
	{
		DoFade("PlayScene_PlayMode", Constant.GENERAL_FADE_OUT_TIME, Constant.GENERAL_FADE_IN_TIME);
	}

	public static void DoFade_PlayScene_ChallengeMode()
	{
		DoFade("PlayScene_ChallengeMode", Constant.GENERAL_FADE_OUT_TIME, Constant.GENERAL_FADE_IN_TIME);
	}

	public static void DoFade_PlayScene_BattleMode()
	{
		DoFade("PlayScene_BattleMode", Constant.GENERAL_FADE_OUT_TIME, Constant.GENERAL_FADE_IN_TIME);
	}

	public static void DoFade_GameUIScene()
	{
		DoFade("GameUIScene", Constant.GENERAL_FADE_OUT_TIME, Constant.GENERAL_FADE_IN_TIME);
	}

	public static void DoFade_TPlaylistScene()
	{
		DoFade("TPlaylistScene", Constant.GENERAL_FADE_OUT_TIME, Constant.GENERAL_FADE_IN_TIME);
	}




	public static void DoFade_GameUIIntro()
	{
		DoFade("GameUIIntro", Constant.GENERAL_FADE_OUT_TIME, Constant.GENERAL_FADE_IN_TIME);
	}

	public static void DoFade_GameUIFirstSong()
	{
		DoFade("GameUIFirstSong", Constant.GENERAL_FADE_OUT_TIME, Constant.GENERAL_FADE_IN_TIME);
	}

	
	
	void Awake()
	{
		if(GameObject.Find("EventSystem") != null)
		{
			GameObject.Find("EventSystem").SetActive(false);
		}
		GameObject.DontDestroyOnLoad(gameObject);
	}
	
	void Start()
	{
	}
	
	public void Setup( string targetScene, float outTime, float inTime )
	{
		this._TargetScene		= targetScene;
		this._OutTime			= outTime;
		this._InTime			= inTime;
	}
	
	void OnGUI ()
	{
		Color col				= new Color(0.0f, 0.0f, 0.0f, Alpha);

		// A one pixel texture holding the current black alpha is built each OnGUI call to cover
		// the screen, and destroyed once drawn.
		Texture2D tex			= new Texture2D(1, 1);
		tex.SetPixel(0, 0, col);
		tex.Apply();

		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), tex);
		Destroy(tex);


		if(!IsFadeIn)
		{
			// Lerping toward 1.5 rather than 1 lets Alpha actually cross 1 in finite time. With
			// _OutTime 1 and a 0.016-second frame, each call closes 1.6% of the remaining gap.
			// OnGUI can run more than once per frame, and each run advances the fade.
			Alpha				= Mathf.Lerp(Alpha, 1.5f, Time.deltaTime / _OutTime);

			if( Alpha >= 1.0f )
			{
				Alpha			= 1.0f;
				IsFadeIn		= true;

				// The scene loads once, since IsFadeIn is set first and this branch is never
				// entered again.
				Application.LoadLevel(_TargetScene);
			}
		}
		else
		{
			// Aiming at -0.5 likewise lets Alpha reach 0, at which point the overlay object
			// removes itself.
			Alpha				= Mathf.Lerp(Alpha, -0.5f, Time.deltaTime / _InTime);

			if( Alpha <= 0.0f )
			{
				Destroy( gameObject );
			}
		}
	}
}
