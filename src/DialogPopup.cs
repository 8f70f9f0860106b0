/*
 * Shows a one-use popup. Setup fills in the text and stores optional yes and no actions. Each
 * button handler runs its action if one is set and then destroys the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogPopup : MonoBehaviour
{
    public Text ContentText;

    private Action YesCallback;
    private Action NoCallback;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Setup(String content, Action yesCallback, Action noCallback)
    {
        ContentText.text = content;
        YesCallback = yesCallback;
        NoCallback = noCallback;
    }

    public void OnYesClick()
    {
        if (YesCallback != null)
        {
            YesCallback();
        }
        Exit();
    }

    public void OnNoClick()
    {
        if (NoCallback != null)
        {
            NoCallback();
        }
        Exit();
    }

    /// <summary>
    /// Removes the popup's whole GameObject, so it cannot be reused after a click.
    /// </summary>
    private void Exit()
    {
        Destroy(gameObject);
    }
}
