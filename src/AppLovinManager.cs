/*
 * Wraps AppLovin interstitials in one component, created on first access and kept across scene
 * loads. Awake sets the SDK key, starts the SDK and registers "Applovin Manager" as the listener
 * object. SharedAppLovinManager gives its GameObject that same name, so the SDK's events reach
 * onAppLovinEventReceived. Showing a preloaded interstitial pauses the game, and the HIDDENINTER
 * event resumes it and preloads the next ad.
 */
using UnityEngine;

public class AppLovinManager : MonoBehaviour
{
    private static AppLovinManager _sharedAppLovinManager = null;
    
    public AppLovinManager()
    {
    }

    ~AppLovinManager()
    {
        _sharedAppLovinManager = null;
    }

    public static AppLovinManager SharedAppLovinManager()
    {
        if (_sharedAppLovinManager == null)
        {
            _sharedAppLovinManager = new GameObject().AddComponent<AppLovinManager>();
            DontDestroyOnLoad(_sharedAppLovinManager.gameObject);
            _sharedAppLovinManager.gameObject.name = "Applovin Manager";
        }
        return _sharedAppLovinManager;
    }

    public void LoadInterstitialAd()
    {
        AppLovin.PreloadInterstitial();
    }

    public bool IsInterstitialAdLoaded()
    {
        return AppLovin.HasPreloadedInterstitial();
    }

    /// <summary>
    /// Does nothing if no interstitial is preloaded, so time scale changes only when an ad is
    /// actually shown.
    /// </summary>
    public void ShowInterstitialAd()
    {
        if (AppLovin.HasPreloadedInterstitial())
        {
            AppLovin.ShowInterstitial();
            Time.timeScale = 0f;
        }
    }

    void Awake()
    {
        AppLovin.SetSdkKey(InhouseConstant.APPLOVIN_ID);
        AppLovin.InitializeSdk();
        AppLovin.SetUnityAdListener("Applovin Manager");
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Every event is logged, but only HIDDENINTER resumes time and starts the next preload.
    /// </summary>
    void onAppLovinEventReceived(string adEvent)
    {
        Debug.Log("Applovin events: ---------------------- " + adEvent);
        if (adEvent == "HIDDENINTER")
        {
            Debug.Log("Now reload new ad after previous ad hidden");
            Time.timeScale = 1f;
            LoadInterstitialAd();
        }
    }
}
