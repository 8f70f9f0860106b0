using System;

/// <summary>
/// The popup form of the promotion banner: shows the long text and closes itself.
/// </summary>
public class PromotionPopup : GameUIPromotion
{
    public Action CloseCallback;

    public void SetupWithPromotionInfo(PromotionInfo info)
    {
        SetupWithPromotionInfo(info, false);
    }

    public void OnCloseClick()
    {
        if (CloseCallback != null)
            CloseCallback();
        Destroy(gameObject);
    }
}
