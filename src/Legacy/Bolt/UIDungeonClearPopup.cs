/*
 * Shows a dungeon reward either as a currency icon with a scaled amount or as a pet result cell,
 * depending on which DrawPopup overload runs. The table-driven overload chooses the view from the
 * target type and falls back to the amount overload for cost types up to kScroll. Showing and
 * hiding the popup also shows and hides the bottom ad banner. The two buttons report 0 for cancel
 * and 1 for okay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UIDungeonClearPopup : UIPopupBase {
    [SerializeField] private Image m_imageRewardType;
    [SerializeField] private Text m_textReward;
    [SerializeField] private List<Sprite> m_spriteListReward;

    [SerializeField] private UIGachaResultCell m_resultCell;
    [SerializeField] private GameObject m_objectCostReward;

    public override UIPopupType GetPopupType() { return UIPopupType.kDungeonClear; }

    public void DrawPopup(CostType rewardType, double amount) {
        // Sprites are ordered by enum value starting at 1, so a reward type with value 3 uses
        // m_spriteListReward[2]. Types beyond the list's size get no icon, but their amount is
        // still shown.
        if ((int)rewardType <= m_spriteListReward.Count) {
            CommonLogic.EnableSprite(m_imageRewardType, m_spriteListReward[((int)rewardType - 1)], false);
        }
        else {
            CommonLogic.DisableSprite(m_imageRewardType);
        }

        m_textReward.text = CommonLogic.ConvertScalingNumber(amount, rewardType);
        m_objectCostReward.gameObject.SetActive(true);
        m_resultCell.gameObject.SetActive(false);
    }

    public void DrawPopup(RandomTableTargetData targetData) {
        // Both views start hidden, so a null target or a type that matches neither branch leaves
        // the popup showing neither.
        m_objectCostReward.gameObject.SetActive(false);
        m_resultCell.gameObject.SetActive(false);
        if (targetData != null) {
            CostType costType = (CostType)targetData.target;
            if (costType == CostType.kPet) {
                // For pets, the table's option value is used as the PetDataDict key.
                PetData petData = TMonoSingleton<LogicDataManager>.Instance.PetDataStorage.PetDataDict[targetData.option];
                m_resultCell.SetPetData(petData);
                m_resultCell.gameObject.SetActive(true);
            }
            else if (costType <= CostType.kScroll) {
                // Currency-like types reuse the amount overload with the table's count, and that
                // call turns the currency view back on.
                DrawPopup(costType, targetData.count);
            }
        }
    }

    public override void EnablePopup() {
        TMonoSingleton<ADManager>.Instance.ShowBottomBanner();
    }

    public override void DisablePopup() {
        TMonoSingleton<ADManager>.Instance.HideBottomBanner();
    }

    public void CancelButtonClicked() {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));
        buttonClickEvent(0);
    }

    public void OkayButtonClicked() {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        buttonClickEvent(1);
    }
}
