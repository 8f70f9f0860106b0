using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

/// <summary>
/// Facebook entry point for the menus. The signed-in user's profile is kept in PlayerPrefs until
/// logout.
/// </summary>
public static class FBManager
{
    private const string ME_ID_KEY = "FB_ME_ID";
    private const string ME_NAME_KEY = "FB_ME_NAME";
    private const string ME_IMAGE_KEY = "FB_ME_IMAGE";

    static void InitOnce()
    {
        if (!FB.IsInitialized)
            FB.Init();
    }

    public static void Login(Action callback)
    {
        InitOnce();
        FBLogin.Login(callback);
    }

    public static void Logout()
    {
        InitOnce();
        FB.LogOut();
        SaveMeInfo(string.Empty, string.Empty, string.Empty);
    }

    public static bool IsLoggedIn()
    {
        InitOnce();
        return FB.IsLoggedIn;
    }

    /// <summary>
    /// The callback gets null on failure; a fetched profile is cached.
    /// </summary>
    public static void RequestForMe(Action<FBUser> callback)
    {
        InitOnce();
        FBGraph.RequestForMe(delegate (FBUser me)
        {
            if (me != null)
                SaveMeInfo(me.ID, me.Name, me.UserImage);

            if (callback != null)
                callback(me);
        });
    }

    /// <summary>
    /// Null when no profile has been fetched since the last logout.
    /// </summary>
    public static FBUser GetCachedMeInfo()
    {
        string id = PlayerPrefs.GetString(ME_ID_KEY, string.Empty);
        if (string.IsNullOrEmpty(id))
            return null;
        return new FBUser(id, PlayerPrefs.GetString(ME_NAME_KEY, string.Empty), PlayerPrefs.GetString(ME_IMAGE_KEY, string.Empty));
    }

    public static void GetInvitableFriends(Action<List<FBUser>> callback)
    {
        InitOnce();
        FBGraph.RequestInvitableFriend(callback);
    }

    static void SaveMeInfo(string id, string name, string image)
    {
        PlayerPrefs.SetString(ME_ID_KEY, id);
        PlayerPrefs.SetString(ME_NAME_KEY, name);
        PlayerPrefs.SetString(ME_IMAGE_KEY, image);
        PlayerPrefs.Save();
    }
}
