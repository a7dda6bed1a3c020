/*
 * Shows the player's rank and the reward package tied to that rank. `DrawPopup` fills the title
 * and body text from the rank data, then puts one reward into each slot. The bottom banner is
 * shown while the popup is enabled and hidden when it is disabled. Cancel reports button index 0
 * and okay reports index 1 through `buttonClickEvent`.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UIRankingRewardPopup : UIPopupBase
{
    [SerializeField]
    private Text m_textTitle;

    [SerializeField]
    private Text m_textBody;

    [SerializeField]
    private List<UIRankingReward> m_rankingRewardList;

    public override UIPopupType GetPopupType()
    {
        return UIPopupType.kRankingReward;
    }

    public void DrawPopup(long myRank,ContentsRankData rankData)
    {
        // The title is the rank number followed by the localized "unit_rank" string: rank 3 gives
        // "3" plus that suffix.
        m_textTitle.text = string.Format("{0}{1}", myRank, TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("unit_rank"));
        // The body text key comes from the popup field of the mail entry keyed by `rankData.mail`.
        m_textBody.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(TMonoSingleton<LogicDataManager>.Instance.MailDataStorage.MailDataDict[rankData.mail].popup);

        // The reward entries come from the package table entry keyed by `rankData.rank_reward`.
        List<PackageTableTargetData> packageTableTargetDataList = TMonoSingleton<LogicDataManager>.Instance.PackageTableDataStorage.PackageTableDataDict[rankData.rank_reward].packageTableTargetList;

        // Slots past the reward count are hidden, and rewards past the slot count are never shown.
        // With 5 slots and 3 rewards, slots 0–2 are filled and slots 3–4 are hidden.
        for (int i = 0; i < m_rankingRewardList.Count; i++)
        {
            if (i < packageTableTargetDataList.Count)
            {
                m_rankingRewardList[i].SetReward((CostType)packageTableTargetDataList[i].type, packageTableTargetDataList[i].count, packageTableTargetDataList[i].id);
                m_rankingRewardList[i].gameObject.SetActive(true);
            }
            else
            {
                m_rankingRewardList[i].gameObject.SetActive(false);
            }
        }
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

        buttonClickEvent(0, true);
    }

    public void OkayButtonClicked()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        buttonClickEvent(1, true);
    }
}
