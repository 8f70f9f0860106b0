using System;

/// <summary>
/// Another app advertised by the in-house SDK, read from its settings with JsonUtility.
/// </summary>
[Serializable]
public class PromotionInfo
{
    public bool IsAvailable;
    public string PromotionLink;
    public string PromotionAppName;
    public string PromotionAppTextEN;
    public string PromotionAppTextVN;
    public string PromotionAppTextCN;
    /// <summary>
    /// Local path of the app icon; GameUIPromotion reads it as "file://" + path.
    /// </summary>
    public string PromotionCachedIconUrl;
}
