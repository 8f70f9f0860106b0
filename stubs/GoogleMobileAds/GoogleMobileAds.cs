// Stand-in for the Google Mobile Ads Unity plugin (legacy API): banners and interstitials that load at once; a shown interstitial closes on the next frame.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum Gender { Male }
    public enum AdPosition { Bottom }

    public class AdSize
    {
        public static AdSize SmartBanner { get; } = new AdSize();
    }

    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";

        public class Builder
        {
            public Builder AddTestDevice(string deviceId) => this;
            public Builder AddKeyword(string keyword) => this;
            public Builder SetGender(Gender gender) => this;
            public Builder SetBirthday(DateTime birthday) => this;
            public Builder TagForChildDirectedTreatment(bool tag) => this;
            public Builder AddExtra(string key, string value) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class BannerView
    {
        readonly string adUnitId;
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; }
        /// <summary>
        /// LoadAd, Hide and Destroy do nothing in this stub, where the plugin would load, hide or
        /// remove the banner.
        /// </summary>
        public void LoadAd(AdRequest request) { }
        public void Show() => Host.Print("Admob: banner " + adUnitId + " shown");
        public void Hide() { }
        public void Destroy() { }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded;
#pragma warning disable 67 // never raised: ads always load here
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
#pragma warning restore 67
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        /// <summary>
        /// Loading finishes inside LoadAd and raises OnAdLoaded before it returns, whereas the
        /// plugin loads over the network and raises it later.
        /// </summary>
        public void LoadAd(AdRequest request) { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); }
        public bool IsLoaded() => loaded;
        public void Destroy() => loaded = false;

        // Closed on the next frame: the caller freezes game time right after Show, and the close unfreezes it.
        public void Show()
        {
            loaded = false;
            Host.Print("Admob: interstitial " + adUnitId + " shown");
            var go = new GameObject("Admob Interstitial");
            UnityEngine.Object.DontDestroyOnLoad(go);
            go.AddComponent<Closer>().close = () => OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        class Closer : MonoBehaviour
        {
            internal Action close;
            void Update() { Destroy(gameObject); close(); }
        }
    }
}
