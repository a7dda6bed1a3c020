/*
 * Shows a ranking reward table in a popup. DrawPopup sets the title and maps ContentsRankData
 * entries onto pre-placed cells in order. The cancel and okay buttons close the popup with indices
 * 0 and 1.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
#region SERVERCONTENTS_NAMESPACE
#endregion // SERVERCONTENTS_NAMESPACE
using PelbeLor.Library;

public class UIRankingRewardDetailPopup : UIPopupBase
{
	[SerializeField] Text m_textTitle;
	[SerializeField] Text m_textDescription;
	[SerializeField] List<UIRankingRewardDetailCell> m_cellList;

	public override UIPopupType GetPopupType()
	{
		return UIPopupType.kRankingRewardDetail;
	}

	public void DrawPopup(string title,List<ContentsRankData> data)
	{
		m_textTitle.text = title;
		// Cells beyond data.Count are hidden, and entries beyond the number of cells are not
		// shown. For example, with 5 cells and 3 entries, cells 0–2 are filled and cells 3–4
		// hidden.
		for(int i = 0; i < m_cellList.Count; ++i)
		{
            if(i < data.Count)
            {
                m_cellList[i].SetRankingData(data[i].rank_type, data[i].rank_max, data[i].rank_reward);
                m_cellList[i].gameObject.SetActive(true);
            }
            else
            {
                m_cellList[i].gameObject.SetActive(false);
            }
		}

		// The description is cleared on every draw.
		m_textDescription.text = string.Empty;
    }

	public override void EnablePopup()
	{
		TMonoSingleton<ADManager>.Instance.ShowBottomBanner();
    }

	public override void DisablePopup()
	{
		TMonoSingleton<ADManager>.Instance.HideBottomBanner();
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
