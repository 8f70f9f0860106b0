/*
 * Logs in to Facebook with profile and friend read permissions, prompting only when no session
 * exists yet.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook.Unity;

public class FBLogin : MonoBehaviour 
{
	private static readonly List<string> readPermissions = new List<string>() {"public_profile", "user_friends" };

	// login

	public static void Login(Action callback)
	{
		// The callback runs whether login succeeds or fails, so callers must check FB.IsLoggedIn
		// themselves.
		if (!FB.IsLoggedIn) {
			PromptForLogin(delegate() {
				if (FB.IsLoggedIn) {
					Debug.Log("FB Logged In");

					if(callback != null)
						callback();
				} else {
					Debug.Log("FB Logged In FAILED");

					if(callback != null)
						callback();
				}
			});
		} else {
			Debug.Log("FB Logged In");
			if(callback != null)
				callback();
		}

	}

	public static void PromptForLogin(Action callback = null)
	{
		Debug.Log("----- prompt for login");

		// The callback also runs after an error or a cancelled login; the error is only logged.
		FB.LogInWithReadPermissions(readPermissions, delegate (ILoginResult result) {

			if (result.Error != null) {
				Debug.Log(result.Error);
			}

			if(callback != null)
				callback();
		});

	}

}
