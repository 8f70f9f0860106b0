using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows DialogPopup under itself. DialogPopup has no caption fields, so the captions go to its
/// child texts named "Title", "Cancel" and "Submit"; an empty caption hides its child.
/// </summary>
public class DialogManager : SingletonMono<DialogManager>
{
    public DialogPopup DialogPopupPrototype;

    private string Title = string.Empty;
    private string CancelLabel = string.Empty;
    private string SubmitLabel = string.Empty;

    /// <summary>
    /// Kept for the next dialogs.
    /// </summary>
    public void SetLabel(string title, string cancel, string submit)
    {
        Title = title;
        CancelLabel = cancel;
        SubmitLabel = submit;
    }

    public void ShowSubmitDialog(string message, Action<bool> callback)
    {
        DialogPopup popup = Instantiate(DialogPopupPrototype);
        popup.transform.SetParent(transform, false);

        SetCaption(popup, "Title", Title);
        SetCaption(popup, "Cancel", CancelLabel);
        SetCaption(popup, "Submit", SubmitLabel);

        popup.Setup(message, () => { if (callback != null) callback(true); }, () => { if (callback != null) callback(false); });
    }

    void SetCaption(DialogPopup popup, string childName, string caption)
    {
        Transform child = popup.transform.FindChild(childName);
        if (child == null)
            return;
        child.GetComponent<Text>().text = caption;
        child.gameObject.SetActive(!string.IsNullOrEmpty(caption));
    }
}
