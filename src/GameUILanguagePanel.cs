/*
 * Runs a language picker popup that holds a pending choice in TempLanguage, starting from NLANG's
 * current language. Each language button overwrites that choice and redraws which of the three
 * flag images is visible. Only OnDoneClick hands the choice to NLANG.SwitchLanguageTo; both Done
 * and Exit then play the close animation and destroy the panel from its callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameUILanguagePanel : MonoBehaviour
{
    /// <summary>
    /// Pending selection: UNKNOWN until Start copies NLANG's current language, and applied nowhere
    /// except OnDoneClick.
    /// </summary>
    public NLanguage TempLanguage = NLanguage.UNKNOWN;

    public Image VietNamImage;
    public Image EnglishImage;
    public Image ChinaImage;

    private void Start()
    {
        TempLanguage = Singleton<NLANG>.Instance.CurrentLanguage;
        SetupLanguageInfo();

        GetComponent<AnimateContentPopup>().DoOpenAnim(ContentPopupStyle.RIGHT_LEFT, AnimateContentPopup.DefaultActionTime, () => 
        {
            //Animation complete
        });
    }

    /// <summary>
    /// Activates exactly one image for EN, VN or CN. Any other value, such as UNKNOWN, leaves all
    /// three images as they were and only logs a warning.
    /// </summary>
    private void SetupLanguageInfo()
    {
        if (TempLanguage == NLanguage.EN)
        {
            EnglishImage.gameObject.SetActive(true);
            VietNamImage.gameObject.SetActive(false);
            ChinaImage.gameObject.SetActive(false);
        }
        else if (TempLanguage == NLanguage.VN)
        {
            EnglishImage.gameObject.SetActive(false);
            VietNamImage.gameObject.SetActive(true);
            ChinaImage.gameObject.SetActive(false);
        }
        else if (TempLanguage == NLanguage.CN)
        {
            EnglishImage.gameObject.SetActive(false);
            VietNamImage.gameObject.SetActive(false);
            ChinaImage.gameObject.SetActive(true);
        }
        else 
            Debug.LogWarning("LANGUAGE WRONG, PLEASE CHECK");
    }

    /// <summary>
    /// Button handlers change only the pending value, so the player can switch back and forth
    /// freely before confirming.
    /// </summary>
    public void OnEnglishClick()
    {
        TempLanguage = NLanguage.EN;
        SetupLanguageInfo();
    }

    public void OnVietNamClick()
    {
        TempLanguage = NLanguage.VN;
        SetupLanguageInfo();
    }

    public void OnChinaClick()
    {
        TempLanguage = NLanguage.CN;
        SetupLanguageInfo();
    }

    public void OnDoneClick()
    {
        // Applied before Exit, so the switch takes effect even though the panel is destroyed
        // afterwards.
        Singleton<NLANG>.Instance.SwitchLanguageTo(TempLanguage);
        Exit();
    }

    public void OnExitClick()
    {
        Exit();
    }

    void Exit()
    {
        StopAllCoroutines();
        // Destroy runs inside the close-animation callback rather than directly, so the panel
        // stays on screen while it animates out.
        GetComponent<AnimateContentPopup>().DoCloseAnim(ContentPopupStyle.LEFT_RIGHT, AnimateContentPopup.DefaultActionTime, () => 
        {
            Destroy(gameObject);
        });
    }
}
