/*
 * Wraps Google Mobile Ads banners and interstitials in one component, created on first access and
 * kept across scene loads. A banner is loaded with an ID and stays hidden until ShowBannerAd is
 * called. Only one interstitial load runs at a time, guarded by a flag that the loaded and failed
 * events clear. Once LoadInterstitialAd has been called, a closed interstitial requests a new one
 * with the same ID. Showing an interstitial pauses the game by setting time scale to zero until
 * the ad closes.
 */
using System;
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;

public class AdmobManager : MonoBehaviour
{
    private BannerView BannerAD;
    private InterstitialAd InterstitialAD;
    private bool IsInterstitialLoading;

    private static AdmobManager _sharedAdmobManager = null;

    private AdmobManager()
    {
    }

    ~AdmobManager()
    {
        _sharedAdmobManager = null;
    }

    /// <summary>
    /// Creates the host GameObject on the first call and keeps it across scene loads; later calls
    /// return that same instance.
    /// </summary>
    public static AdmobManager SharedAdmobManager()
    {
        if (_sharedAdmobManager == null)
        {
            _sharedAdmobManager = new GameObject().AddComponent<AdmobManager>();
            DontDestroyOnLoad(_sharedAdmobManager.gameObject);
            _sharedAdmobManager.gameObject.name = "IOS Admob Manager";
        }
        return _sharedAdmobManager;
    }

    /// <summary>
    /// Builds a new request for every load, with the same targeting values each time and a list of
    /// test device IDs so those devices get test ads.
    /// </summary>
    private AdRequest createAdRequest()
    {
        return new AdRequest.Builder()
            .AddTestDevice(AdRequest.TestDeviceSimulator)
            .AddKeyword("game")
            .SetGender(Gender.Male)
            .SetBirthday(new DateTime(1985, 1, 1))
            .TagForChildDirectedTreatment(false)
            .AddExtra("color_bg", "9B30FF")
            .AddTestDevice("0078483041196E9F332F08B817DC0F65")
            .AddTestDevice("cfe14e6c509f0079a026bd661911baf8")
            .AddTestDevice("6302b3b39e1c477dee5364dd4dc05713")
            .Build();
    }

    /// <summary>
    /// A null or empty ID logs a message and returns without touching the current banner.
    /// </summary>
    public void LoadBannerAd(string BannerID)
    {
        if (BannerID == null || BannerID.Length <= 0)
        {
            Debug.Log("PLEASE CONFIG ID");
            return;
        }

        // The old banner is hidden and destroyed before it is replaced, so only one BannerView is
        // kept at a time.
        if (BannerAD != null)
        {
            BannerAD.Hide();
            BannerAD.Destroy();
        }

        BannerAD = new BannerView(BannerID, AdSize.SmartBanner, AdPosition.Bottom);
        BannerAD.LoadAd(createAdRequest());
        // The new banner starts hidden; callers must call ShowBannerAd to display it.
        BannerAD.Hide();
    }

    public void LoadInterstitialAd(string InterstitialID)
    {
        if (InterstitialID == null || InterstitialID.Length <= 0)
        {
            Debug.Log("PLEASE CONFIG ID");
            return;
        }

        // While a load is running, further calls return at once, so an ad that is still loading is
        // not destroyed.
        if (IsInterstitialLoading)
        {
            Debug.Log("Loading, return");
            return;
        }

        Debug.Log("Begin load ad");

        if (InterstitialAD != null)
        {
            Debug.Log("Destroy current ads");
            InterstitialAD.Destroy();
        }

        IsInterstitialLoading = true;

        InterstitialAD = new InterstitialAd(InterstitialID);
        // Closing this ad loads the next one with the same ID, so an interstitial is ready again
        // after each show.
        InterstitialAD.OnAdClosed += delegate (object sender, EventArgs e)
        {
            LoadInterstitialAd(InterstitialID);
        };

		// Success and failure both clear the flag so a later call can load again; nothing retries
		// by itself after a failure.
		InterstitialAD.OnAdFailedToLoad += delegate(object sender, AdFailedToLoadEventArgs e) {
            IsInterstitialLoading = false;
        };

		InterstitialAD.OnAdLoaded += delegate(object sender, EventArgs e) {
            IsInterstitialLoading = false;
        };

        InterstitialAD.LoadAd(createAdRequest());
    }

    public void HideBannerAd()
    {
        if (BannerAD != null)
            BannerAD.Hide();
    }

    public void ShowBannerAd()
    {
        if (BannerAD != null)
            BannerAD.Show();
    }

    public void ShowInterstitialAd()
    {
        if (IsInterstitialAdLoaded())
        {
            // The close handler resets time scale to 1. If no ad is loaded, nothing happens and
            // time scale is left alone.
            InterstitialAD.OnAdClosed += (object sender, EventArgs e) =>
            {
                Time.timeScale = 1f;
            };
            InterstitialAD.Show();
            Time.timeScale = 0f;
        }
    }

    public bool IsInterstitialAdLoaded()
    {
        return (InterstitialAD != null && InterstitialAD.IsLoaded());
    }

    /// <summary>
    /// True as soon as a banner object exists, even if its request has not finished loading.
    /// </summary>
    public bool IsBannerAdLoaded() { return !(BannerAD == null); }

    public InterstitialAd CurrentInterstitialAd()
    {
        return InterstitialAD;
    }

    public BannerView CurrentBannerAd()
    {
        return BannerAD;
    }
}
