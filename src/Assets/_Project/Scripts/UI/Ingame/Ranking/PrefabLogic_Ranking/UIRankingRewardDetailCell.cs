/*
 * Renders one row of the ranking reward detail list: a rank label plus the rewards of one package.
 */
using System.Collections.Generic;
using PelbeLor.Library;
using UnityEngine;
using UnityEngine.UI;

public class UIRankingRewardDetailCell : MonoBehaviour {
    [SerializeField] private Text m_textRanking;
    [SerializeField] private Image m_imageRanking;
    [SerializeField] private List<Sprite> m_spriteListRanking;

    [SerializeField] private List<UIRankingReward> m_rankingRewardList;

    public void SetRankingData(int rankType, int rankMax, int reward) {
        RankType type = (RankType)rankType;

        // For fixed ranks, a rankMax within the sprite list uses sprite rankMax - 1 (2 with three
        // sprites picks element 1), and larger values show text such as ~10. Any other rank type
        // is read as a percentage band and shown as ~10%.
        if (type == RankType.kFixed) {
            if (rankMax <= m_spriteListRanking.Count) {
                CommonLogic.EnableSprite(m_imageRanking, m_spriteListRanking[rankMax - 1]);
                m_imageRanking.enabled = true;
                m_textRanking.enabled = false;
            }
            else {
                m_textRanking.text = string.Format("~{0}", rankMax);
                m_imageRanking.enabled = false;
                m_textRanking.enabled = true;
            }
        }
        else {
            m_textRanking.text = string.Format("~{0}%", rankMax);
            m_imageRanking.enabled = false;
            m_textRanking.enabled = true;
        }

        // reward is a package id. Slot a shows target a, and slots beyond the target count are
        // hidden, so 2 targets in 4 slots leave slots 2 and 3 off.
        PackageTableData packageData = TMonoSingleton<LogicDataManager>.Instance.PackageTableDataStorage.PackageTableDataDict[reward];

        for (int a = 0; a < m_rankingRewardList.Count; ++a) {
            if (a < packageData.packageTableTargetList.Count) {
                m_rankingRewardList[a].SetReward((CostType)packageData.packageTableTargetList[a].type, packageData.packageTableTargetList[a].count, packageData.packageTableTargetList[a].id);
                m_rankingRewardList[a].gameObject.SetActive(true);
            }
            else {
                m_rankingRewardList[a].gameObject.SetActive(false);
            }
        }
    }
}
