/*
 * Shows a pet war outcome: a victory or defeat graphic, a matching localized description and a
 * result line, with a bottom banner ad while the popup is open. The two buttons each play a sound
 * before reporting 0 or 1 through buttonClickEvent.
 */
using PelbeLor.Library;
using UnityEngine;
using UnityEngine.UI;

public class UIPetWarResultPopup : UIPopupBase
{
    [SerializeField] private GameObject m_objectBest = null;

    [SerializeField] private Text m_textDescription = null;

    [SerializeField] private Text m_textResult = null;

    [SerializeField] private GameObject m_objectVictory = null;

    [SerializeField] private GameObject m_objectDefeat = null;

    public override UIPopupType GetPopupType()
    {
        return UIPopupType.kPetWarResult;
    }

    public void DrawPopup(bool victory, int resultValue, int adjustValue)
    {
        // The best marker is always hidden in this popup.
        m_objectBest.SetActive(false);
        m_objectVictory.SetActive(victory);
        m_objectDefeat.SetActive(!victory);

        m_textDescription.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(victory ? "popup_desc_petwarvictory" : "popup_desc_petwardefeat");
        // Positive adjustments get an explicit plus sign, and others print as they are: 5 gives
        // +5, 0 gives 0, and -3 gives -3.
        m_textResult.text = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_petwarresult"), resultValue, adjustValue <= 0 ? adjustValue.ToString() : string.Format("+{0}", adjustValue));
    }

    public override void EnablePopup()
    {
        PelbeLor.Library.TMonoSingleton<ADManager>.Instance.ShowBottomBanner();
    }

    public override void DisablePopup()
    {
        PelbeLor.Library.TMonoSingleton<ADManager>.Instance.HideBottomBanner();
    }

    public void CancelButtonClicked()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));

        buttonClickEvent(0);
    }

    public void OkayButtonClicked()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        buttonClickEvent(1);
    }
}
