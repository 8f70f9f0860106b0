// Stand-in for the AppLovin Unity plugin (legacy, before MAX): interstitials that load at once; a shown one is hidden on the next frame and the listener object told "HIDDENINTER".
using System;
using UnityEngine;

public static class AppLovin
{
    static string listener;
    static bool loaded;

    public static void SetSdkKey(string sdkKey) { }
    public static void InitializeSdk() { }
    public static void SetUnityAdListener(string gameObjectName) => listener = gameObjectName;
    public static void PreloadInterstitial() => loaded = true;
    public static bool HasPreloadedInterstitial() => loaded;

    // Hidden on the next frame: the caller freezes game time right after showing, and the event unfreezes it.
    public static void ShowInterstitial()
    {
        loaded = false;
        Host.Print("AppLovin: interstitial shown");
        var go = new GameObject("AppLovin Interstitial");
        UnityEngine.Object.DontDestroyOnLoad(go);
        go.AddComponent<Closer>().close = () => GameObject.Find(listener).SendMessage("onAppLovinEventReceived", "HIDDENINTER");
    }

    class Closer : MonoBehaviour
    {
        internal Action close;
        void Update() { Destroy(gameObject); close(); }
    }
}
