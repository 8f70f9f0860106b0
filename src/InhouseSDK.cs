using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// The in-house ad and promotion SDK: settings from Resources "Data/inhouse", interstitials through
/// Admob (AppLovin as the fallback) and rewarded videos through Unity Ads.
/// </summary>
public class InhouseSDK : Singleton<InhouseSDK>
{
    private const string VIDEO_PLACEMENT = "rewardedVideo";

    [Serializable]
    public class Settings
    {
        public bool IsUserMode;
        public int BigAdDelay;
        public PromotionInfo SavedPromotionInfo;
    }

    private Settings settings = new Settings();
    private bool inited = false;

    public bool IsUserMode { get { return settings.IsUserMode; } }
    /// <summary>
    /// Rounds between two interstitials; negative means never.
    /// </summary>
    public int BigAdDelay { get { return settings.BigAdDelay; } }
    public PromotionInfo SavedPromotionInfo { get { return settings.SavedPromotionInfo; } }

    public void Init()
    {
        if (inited)
            return;
        inited = true;

        settings = JsonUtility.FromJson<Settings>(Resources.Load<TextAsset>("Data/inhouse").text);
        // The promotion icon ships with the game; its path in the settings is relative to the data folder.
        settings.SavedPromotionInfo.PromotionCachedIconUrl = Application.dataPath + "/" + settings.SavedPromotionInfo.PromotionCachedIconUrl;

        AdmobManager.SharedAdmobManager().LoadInterstitialAd(InhouseConstant.ADMOB_INTERSTITIAL_ID);
        AppLovinManager.SharedAppLovinManager().LoadInterstitialAd();
        Advertisement.Initialize(InhouseConstant.UNITY_ADS_ID);
    }

    public bool IsThereAnyVideoAd()
    {
        return Advertisement.IsReady(VIDEO_PLACEMENT);
    }

    public void ShowVideoAdFlow(Action<VideoAdResult> callback)
    {
        Advertisement.Show(VIDEO_PLACEMENT, new ShowOptions
        {
            resultCallback = (ShowResult result) =>
            {
                VideoAdResult videoResult = VideoAdResult.Failed;
                if (result == ShowResult.Finished)
                    videoResult = VideoAdResult.Finished;
                else if (result == ShowResult.Skipped)
                    videoResult = VideoAdResult.Skipped;

                if (callback != null)
                    callback(videoResult);
            }
        });
    }

    public void ShowInterstitialFlow()
    {
        if (AdmobManager.SharedAdmobManager().IsInterstitialAdLoaded())
            AdmobManager.SharedAdmobManager().ShowInterstitialAd();
        else if (AppLovinManager.SharedAppLovinManager().IsInterstitialAdLoaded())
            AppLovinManager.SharedAppLovinManager().ShowInterstitialAd();
        else
            Debug.Log("Something wrong, no interstitial ad is loaded");
    }
}
