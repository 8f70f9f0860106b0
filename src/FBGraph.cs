/*
 * Fetches the signed-in user and the invitable-friends list from the Facebook Graph API and turns
 * each JSON reply into FBUser objects passed to a callback, which may be null. An error or a
 * missing result dictionary gives the callback null, while a friend reply with no entries gives an
 * empty list, so callers can tell failure from no data.
 */
using Facebook.Unity;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FBGraph : MonoBehaviour
{
	// Callbacks
	public static Action<FBUser> RequestForMeSuccess = delegate { };

	public static void RequestForMe(Action<FBUser> callback)
	{
		string graphPath = "/me?fields=id,name";

		FB.API(graphPath, HttpMethod.GET, delegate (IGraphResult result) 
		{
			if (result.Error != null) 
			{
				Debug.Log("Get user info error: " + result.Error);

				if (callback != null)
					callback(null);

				return;
			}

			if (result.ResultDictionary == null)
			{
				Debug.Log("Get user info error: Dictionary is null");

				if (callback != null)
					callback(null);

				return;
			}

			string name;
			Facebook.Unity.Utilities.TryGetValue(result.ResultDictionary, "name", out name);

			string id;
			Facebook.Unity.Utilities.TryGetValue(result.ResultDictionary, "id", out id);

			// The avatar URL is built from the id, not read from the reply, since the query asks
			// only for id and name.
			string picture = FBGraphUtil.GetPictureQuery(id, FBConstant.FB_USER_AVATAR_WIDTH, FBConstant.FB_USER_AVATAR_HEIGHT);

			if (callback != null)
				callback(new FBUser(id ?? string.Empty, name ?? string.Empty, picture));
		});
	}

	public static void RequestInvitableFriend(Action<List<FBUser>> callback)
	{
		// With the current constants this asks for 32 by 32 pictures and limit=500; only this
		// first page of the reply is read.
		string graphPath = string.Format("/me/invitable_friends?fields=id,name,picture.width({0}).height({1})&limit={2}",FBConstant.FB_FRIEND_AVATAR_SMALL_WIDTH,FBConstant.FB_FRIEND_AVATAR_SMALL_HEIGHT,FBConstant.FB_INVITABLE_FRIEND_MAX);

		FB.API(graphPath, HttpMethod.GET, delegate (IGraphResult result)
		{
			if (result.Error != null) 
			{
				Debug.Log("Get invitable friends error: " + result.Error);

				if (callback != null)
					callback(null);

				return;
			}

			if (result.ResultDictionary == null)
			{
				Debug.Log("Get invitable friends error: Dictionary is null");

				if (callback != null)
					callback(null);

				return;
			}

			object entryArr;
			List<object> friendList = new List<object>();
			// The cast expects data to be a JSON array; a null value becomes a null list, handled
			// below.
			if(result.ResultDictionary.TryGetValue("data", out entryArr))
				friendList = (List<object>) entryArr;

			if(friendList == null || friendList.Count == 0)
			{
				Debug.Log("Friend list is null");

				if(callback != null)
					callback(new List<FBUser>());

				return;
			}

			List<FBUser> result_friendList= new List<FBUser>();

			// Each element is expected to be a JSON object; picture.data.url is read level by
			// level, so a missing level leaves the URL empty.
			foreach(IDictionary<string,object> friendObject in friendList)
			{
				string name = string.Empty,id = string.Empty;

				Facebook.Unity.Utilities.TryGetValue(friendObject, "name", out name);
				Facebook.Unity.Utilities.TryGetValue(friendObject, "id", out id);

				IDictionary<string,object> pictureObj;
				IDictionary<string,object> dataObj = null;
				Facebook.Unity.Utilities.TryGetValue(friendObject, "picture", out pictureObj);

				if(pictureObj != null)
					Facebook.Unity.Utilities.TryGetValue(pictureObj, "data", out dataObj);

				string pictureURL = string.Empty;
				if(dataObj != null)
					Facebook.Unity.Utilities.TryGetValue(dataObj, "url", out pictureURL);

				result_friendList.Add(new FBUser(id ?? string.Empty, name ?? string.Empty, pictureURL));
			}

			if(callback != null)
				callback (result_friendList);
		}
		);
	}
}
