/*
 * Shows one promotion entry: an icon loaded from a cached file, plus either the app's name or a
 * localized blurb. SetupWithPromotionInfo stores the info and the short/long choice, sets the text
 * and starts a coroutine that reads the local icon file. Registration with NLANG then reruns the
 * blurb lookup whenever the language changes. A click opens the promotion link when the info is
 * available.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameUIPromotion : MonoBehaviour, NILanguageSub
{
    public Image CoreIcon;
    public Text CoreText;
    private PromotionInfo TargetPromotionInfo;
    /// <summary>
    /// Chosen at setup; when true, the app name stays and language changes don't replace it.
    /// </summary>
    private bool ShortText;

    // Use this for initialization
    void Start()
    {
        Singleton<NLANG>.Instance.Register(this);
    }

    void OnDestroy()
    {
        if (Singleton<NLANG>.Instance)
        {
            Singleton<NLANG>.Instance.Remove(this);
        }
    }

    public void OnLanguageChanged(NLanguage language)
    {
        // The short text is the app's name, the same in every language.
        if (!ShortText)
            CoreText.text = PromotionAppTextWithLanguage();
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Returns the blurb for the current language: EN, VN or CN. Any other language, or info that
    /// is null or unavailable, gives an empty string.
    /// </summary>
    string PromotionAppTextWithLanguage()
    {
        if (TargetPromotionInfo != null && TargetPromotionInfo.IsAvailable)
        {
            switch (Singleton<NLANG>.Instance.CurrentLanguage)
            {
                case NLanguage.EN:
                    return TargetPromotionInfo.PromotionAppTextEN;
                case NLanguage.VN:
                    return TargetPromotionInfo.PromotionAppTextVN;
                case NLanguage.CN:
                    return TargetPromotionInfo.PromotionAppTextCN;
                default:
                    return string.Empty;
            }
        }
        return string.Empty;
    }

    public void SetupWithPromotionInfo(PromotionInfo info, bool shortText)
    {
        // Null info is logged and ignored, leaving the previous promotion in place.
        if (info == null)
        {
            Debug.Log("Something wroong, promotion info is null");
            return;
        }
        TargetPromotionInfo = info;
        ShortText = shortText;
        if (info != null && info.IsAvailable)
        {
            if (shortText)
            {
                CoreText.text = info.PromotionAppName;
            }
            else
            {
                CoreText.text = PromotionAppTextWithLanguage();
            }

            WWW localFile = new WWW("file://" + TargetPromotionInfo.PromotionCachedIconUrl);
            StartCoroutine(DownLoadImageFromLocalStuff(localFile));
        }
    }

    IEnumerator DownLoadImageFromLocalStuff(WWW request)
    {
        yield return request;

        try
        {
            // A missing image or one smaller than 100x100 is rejected, and the current icon stays.
            // Each read of request.texture makes a new texture, so it is read once.
            Texture2D downloadedTexture = request.error == null ? request.texture : null;
            if (downloadedTexture != null && downloadedTexture.width >= 100 && downloadedTexture.height >= 100)
            {
                // The sprite covers the whole texture, with its pivot at the centre and 100 pixels
                // per unit.
                CoreIcon.sprite = Sprite.Create(downloadedTexture, new Rect(0, 0, downloadedTexture.width, downloadedTexture.height), new Vector2(0.5f, 0.5f), 100.0f);
            }
            else
            {
                Debug.Log("Not found image in cache, something wrong");
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log("Download image from cache error: " + ex);
        }

    }

    /// <summary>
    /// Nothing opens when no info is set or the info is unavailable.
    /// </summary>
    public void OnShowPromotionClick()
    {
        Debug.Log("Go Promotion");
        if (TargetPromotionInfo != null && TargetPromotionInfo.IsAvailable)
        {
            Application.OpenURL(TargetPromotionInfo.PromotionLink);
        }
    }
}
