/*
 * Requires two checkboxes before the confirm button can be used: each OnCheckButton call flips one
 * checkmark, and the button is interactable only while both are shown. The detail buttons open a
 * language-specific page chosen by index. A back press asks whether to quit the game instead of
 * closing the popup, and confirm reports index 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITermsPopup : UIPopupBase
{
    [SerializeField]
    private Image m_imageCheck1;

    [SerializeField]
    private Image m_imageCheck2;

    [SerializeField]
    private Button m_button;

    public override UIPopupType GetPopupType()
    {
        return UIPopupType.kTerms;
    }

    public void DrawPopup()
    {

    }

    /// <summary>
    /// Always returns true, so the back press is consumed even when the user declines. The
    /// application quits only when button index 1 of the alert is chosen.
    /// </summary>
    public override bool OnBackPressed()
    {
        PopupViewDelegate viewDelegate = new PopupViewDelegate();
        viewDelegate.ButtonClicked += (index) =>
        {
            if(index == 1)
            {
                CommonLogic.ApplicationQuit();
            }
        };
        UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_title_quitgame"), LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_quitgame"), viewDelegate, true);

        return true;
    }

    /// <summary>
    /// Index 0 flips the first checkmark, and any other value flips the second. For example, with
    /// both shown, an index of 5 hides the second checkmark and disables the button.
    /// </summary>
    public void OnCheckButton(int index)
    {
        if (index == 0)
            m_imageCheck1.enabled = !m_imageCheck1.enabled;
        else
            m_imageCheck2.enabled = !m_imageCheck2.enabled;

        m_button.interactable = m_imageCheck1.enabled && m_imageCheck2.enabled;
    }

    /// <summary>
    /// Index 0 opens the privacy page and any other index opens the terms page. Each uses the same
    /// language fallback as the settings popup.
    /// </summary>
    public void OnClickDetailButton(int index)
    {
        if (index == 0)
        {
            if (LogicDataManager.Instance.StringBagStorage.CurrentSupportedLanguage == SupportLanguage.kKorean)
                Application.OpenURL("http://blog.example/2017/01/privacy-ko.html");
            else if (LogicDataManager.Instance.StringBagStorage.CurrentSupportedLanguage == SupportLanguage.kJapanese)
                Application.OpenURL("https://blog.example/2019/04/privacy-ja.html");
            else
                Application.OpenURL("http://blog.example/2017/05/privacy-policy.html");
        }
        else
        {
            if (LogicDataManager.Instance.StringBagStorage.CurrentSupportedLanguage == SupportLanguage.kKorean)
                Application.OpenURL("http://blog.example/2017/01/terms-ko.html");
            else if (LogicDataManager.Instance.StringBagStorage.CurrentSupportedLanguage == SupportLanguage.kJapanese)
                Application.OpenURL("https://blog.example/2019/04/terms-ja.html");
            else
                Application.OpenURL("http://blog.example/2017/05/terms-of-service.html");
        }
    }

    public void OkayButtonClicked()
    {
        // Loads the click clip from a Resources path on each click instead of using
        // DSAudioClipBox, so that asset must exist under Resources.
        SoundManager.Instance.PlaySFX(Resources.Load<AudioClip>("Sounds/bt_activeSkill"));
        buttonClickEvent(1);
    }
}
