/*
 * Static helpers for avatar URLs, image loading and leaderboard scores; image loads run through
 * Coroutiner, so callers need no MonoBehaviour of their own.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class FBGraphUtil : ScriptableObject
{

	public static string GetPictureQuery(string facebookID, int? width = null, int? height = null)
	{
		// A null width or height leaves its value empty; ("42", 256, 256) gives
		// .../42/picture?width=256&height=256.
		string url = "http://graph.facebook.com/" + facebookID + "/picture?width=" + width + "&height=" + height;
		return url;
	}

	public static void LoadImgFromURL(string imgURL, Action<Texture> callback)
	{
		Coroutiner.StartCoroutine(LoadImgEnumerator(imgURL, callback));
	}

	public static IEnumerator LoadImgEnumerator(string imgURL,  Action<Texture> callback)
	{
		WWW www = new WWW(imgURL);
		yield return www;

		if(www.error != null)
		{
			Debug.Log("Load image error: " + www.error);
			// On error the callback is never called.
			yield break;
		}

		callback(www.texture);

	}
	public static int GetScoreFromEntry(object obj)
	{
		Dictionary<string, object> entry = (Dictionary<string,object>)obj;
		return Convert.ToInt32(entry["score"]);
	}
}
