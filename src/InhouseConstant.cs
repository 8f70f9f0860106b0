/// <summary>
/// Ids, store products and addresses of the in-house SDK. The addresses are settings that point
/// nowhere real.
/// </summary>
public class InhouseConstant
{
    public static string APPLOVIN_ID = "applovin-test-sdk-key";
    public static string ADMOB_INTERSTITIAL_ID = "ca-app-pub-0000000000000000/0000000000";
    public static string UNITY_ADS_ID = "0000000";

    public static string IAP_VIP_SERVICE = "example.piano.vip_service";
    public static string IAP_NO_ADS = "example.piano.no_ads";
    public static string IAP_10_DIAMOND = "example.piano.diamond_10";
    public static string IAP_53_DIAMOND = "example.piano.diamond_53";
    public static string IAP_110_DIAMOND = "example.piano.diamond_110";

    public static string RatingURL = "https://example.invalid/store/rate";
    public static string WEB_SITE = "https://example.invalid/";
    public static string FAN_PAGE = "https://example.invalid/fanpage";
    public static string ABOUT_US = "https://example.invalid/about";

    public static string CurrentVersion = "1.0.0";

    /// <summary>
    /// The promotion popup shows only from this player level on.
    /// </summary>
    public static int MIN_LEVEL_TO_SHOW_PROMOTION = 2;
}
