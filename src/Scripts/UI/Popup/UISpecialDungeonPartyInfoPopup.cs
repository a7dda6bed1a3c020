/*
 * Shows a party info message with an optional okay button, and falls back to a localized default
 * text when the description is null or empty. Cancel and back report index 0 through
 * buttonClickEvent, and okay reports index 1.
 */
using UnityEngine;
using UnityEngine.UI;
using DSClientData;

public class UISpecialDungeonPartyInfoPopup : UIPopupBase
{
    [SerializeField]
    private GameObject m_objectOkayButton;

    [SerializeField]
    private Text m_textDescription;

    public override UIPopupType GetPopupType()
    {
        return UIPopupType.kSpecialDungeonPartyInfo;
    }

    public void DrawPopup(bool enableOkayButton = true, string description = "")
    {
        m_objectOkayButton.SetActive(enableOkayButton);

        if (string.IsNullOrEmpty(description))
        {
            m_textDescription.text = LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_party_none");
        }
        else
        {
            m_textDescription.text = description;
        }
    }

    /// <summary>
    /// With ignoreESCKey set, the press is consumed without any action. Otherwise an active popup
    /// handles it like cancel, and an inactive one returns false so the press is not consumed.
    /// </summary>
    public override bool OnBackPressed()
    {
        if (ignoreESCKey)
            return true;

        if (IsActive())
        {
            buttonClickEvent(0);
            return true;
        }

        return false;
    }

    public void CancelButtonClicked()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));
        buttonClickEvent(0);
    }

    public void OkayButtonClicked()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        buttonClickEvent(1);
    }
}
