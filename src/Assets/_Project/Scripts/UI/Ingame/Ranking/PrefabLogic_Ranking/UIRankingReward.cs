/*
 * Fills one reward slot from a cost type, an amount and an item id. Types whose value is below the
 * sprite list count get a plain icon, and the grade-up stone package gets its own sprite. Pets,
 * treasures and passives are shown through a result cell fed from the logic data tables by id,
 * with the icon hidden. The amount is then formatted according to the type.
 */
using System.Collections.Generic;
using PelbeLor.Library;
using UnityEngine;
using UnityEngine.UI;

public class UIRankingReward : MonoBehaviour {
    [SerializeField] private Image m_imageRewardIcon;
    [SerializeField] private List<Sprite> m_spriteListReward;
    [SerializeField] private Sprite m_spriteReward_89;
    [SerializeField] private Text m_textCount;
    [SerializeField] private UIGachaResultCell m_resultCell;

    public void SetReward(CostType rewardType, double count, int id) {
        // Type value n uses list element n - 1, so with five sprites the values 1 to 4 map to
        // elements 0 to 3. The result cell is hidden because the icon alone represents the reward.
        if ((int)rewardType < m_spriteListReward.Count) {
            CommonLogic.EnableSprite(m_imageRewardIcon, m_spriteListReward[(int)rewardType - 1]);
            m_resultCell.gameObject.SetActive(false);
        }
        else if (rewardType == CostType.kGradeUpStonePackage) {
            CommonLogic.EnableSprite(m_imageRewardIcon, m_spriteReward_89);
            m_resultCell.gameObject.SetActive(false);
        }
        else {
            // For pet, treasure and passive rewards, id must be a key of the matching data
            // dictionary; for other types id is not read.
            if (rewardType == CostType.kPet) {
                PetData petData = TMonoSingleton<LogicDataManager>.Instance.PetDataStorage.PetDataDict[id];
                m_resultCell.SetPetData(petData);
                m_resultCell.gameObject.SetActive(true);
            }
            else if (rewardType == CostType.kTreasure) {
                TreasureData treasureData = TMonoSingleton<LogicDataManager>.Instance.TreasureDataStorage.TreasureDataDict[id];
                m_resultCell.SetTreasureData(treasureData);
                m_resultCell.gameObject.SetActive(true);
            }
            else if (rewardType == CostType.kPassive) {
                PassiveData passiveData = TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[id];
                m_resultCell.SetPassiveData(passiveData);
                m_resultCell.gameObject.SetActive(true);
            }
            else {
                m_resultCell.gameObject.SetActive(false);
            }
            CommonLogic.DisableSprite(m_imageRewardIcon);
        }

        // The listed whole-count rewards use n0, which groups digits and drops decimals, while
        // every other type goes through ConvertScalingNumber.
        switch (rewardType) {
            case CostType.kCrystal:
            case CostType.kCash:
            case CostType.kPet:
            case CostType.kTreasure:
            case CostType.kPassive:
            case CostType.kReviveTicket:
            case CostType.kSkipADTicket:
                m_textCount.text = count.ToString("n0");
                break;
            default:
                m_textCount.text = CommonLogic.ConvertScalingNumber(count);
                break;
        }
    }
}
