/*
 * Shows the end result of a monster attack run: the achieved record and a best-record marker, with
 * a bottom banner ad while the popup is open. DrawPopup fills the texts, and the two buttons each
 * play a sound before reporting 0 or 1 through buttonClickEvent.
 */
using PelbeLor.Library;
using UnityEngine;
using UnityEngine.UI;

public class UIMonsterAttackEndPopup : UIPopupBase
{
	[SerializeField]
    private GameObject m_objectBest = null;

    [SerializeField]
    private Text m_textDescription = null;

    [SerializeField]
    private Text m_textResult = null;

    public override UIPopupType GetPopupType()
    {
        return UIPopupType.kMonsterAttackEnd;
    }

    public void DrawPopup(int current, int best)
    {
        // The marker needs a strict improvement: current 30 with best 30 keeps it hidden.
        m_objectBest.SetActive(current > best);

        m_textDescription.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_result");
        // The localized template receives current as its only format argument.
        m_textResult.text = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_result_record"), current);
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
