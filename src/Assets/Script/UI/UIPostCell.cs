/*
 * Fills one row of a mail list from either of two post formats and reports its own index when its
 * reward button is tapped. The row shows a reward icon and amount plus title and message text.
 * Both SetPostInfo overloads store the row index, pass the reward fields to setIcon, and show each
 * text either directly or through StringBagStorage. setIcon picks a sprite by cost type from the
 * pet, treasure or passive tables, fixed resource paths or the serialized list, then formats the
 * amount. The owner must call SetSelectedEvent for taps to reach it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

using PelbeLor.Library;

public class UIPostCell : MonoBehaviour
{
    [SerializeField]
    private Image m_imageBackground = null;
    [SerializeField]
    private Image m_imageReward = null;
    /// <summary>
    /// Indexed by cost type minus one, so type 1 uses element 0; used for any type without its own
    /// branch in setIcon.
    /// </summary>
    [SerializeField]
    private List<Sprite> m_spriteListCostType = new List<Sprite>();
    [SerializeField]
    private Sprite m_spriteCostType89 = null;
    [SerializeField]
    private Text m_textReward = null;
    [SerializeField]
    private Text m_textTitle = null;
    [SerializeField]
    private Text m_textMessage = null;
    [SerializeField]
    private Button m_buttonEnable = null;

    /// <summary>
    /// Receives m_index on tap; while null, a tap only plays the sound.
    /// </summary>
    private Action<int> m_selected;
    private int m_index;

    public void SetBackgroundSprite(Sprite sprite)
    {
        CommonLogic.EnableSprite(m_imageBackground, sprite);
    }

    public void SetSelectedEvent(Action<int> selected)
    {
        m_selected = selected;
    }

    public void SetPostInfo(int index, DSClientData.PostInfo info)
    {
        m_index = index;
        if (info.rewardInfo != null)
        {
            setIcon(info.rewardInfo.costType, info.rewardInfo.id, info.rewardInfo.amount);
        }
        else
        {
            // Type 0 makes setIcon hide the icon and clear the amount text.
            setIcon(0, 0, 0);
        }

        // When titleUseStringKey is true, titleKey is a lookup key, otherwise it is shown as is;
        // the message follows the same rule.
        m_textTitle.text = info.titleUseStringKey == false ? info.titleKey : TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(info.titleKey);
        m_textMessage.text = info.messageUseStringKey == false ? info.messageKey : TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(info.messageKey);
    }
    public void SetPostInfo(int index, SPASProtocol.PostInfo info)
    {
        m_index = index;
        if (info.Reward != null)
        {
            // Param is passed as the unit string, so a non-empty value makes setIcon multiply the
            // amount by that unit.
            setIcon(info.Reward.RewardType, info.Reward.TypeID, info.Reward.Amount, info.Reward.Param);

        }
        else
        {
            setIcon(0, 0, 0);
        }

        // A type value of 2 marks the field as a string key to resolve; any other value shows the
        // raw text.
        string Sender = info.SenderType == 2 ? TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(info.Sender) : info.Sender;
        string Title = info.TitleType == 2 ? TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(info.Title) : info.Title;
        string Message = info.MessageType == 2 ? TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(info.Message) : info.Message;
        // 보낸사람_정보
        m_textTitle.text = string.IsNullOrEmpty(Sender) ? Title : string.Format("<color=#FF4B4BFF>[{0}] </color>{1}", Sender, Title);
        m_textMessage.text = Message;
    }

    /// <summary>
    /// The icon branches are tested in order, and only the last one falls back to the sprite list;
    /// the amount text is set afterwards for every non-zero type.
    /// </summary>
    private void setIcon(int type, int id, double amount, string unitString = "")
    {
        // none
        if (type == 0)
        {
            CommonLogic.DisableSprite(m_imageReward);
            m_textReward.text = string.Empty;
        }
        // has icon
        else
        {
            CostType costType = (CostType)type;

            if (costType == CostType.kPet)
            {
                PetData petData = null;
                // An unknown id hides the icon instead of throwing, and the treasure and passive
                // branches below do the same.
                if (TMonoSingleton<LogicDataManager>.Instance.PetDataStorage.PetDataDict.TryGetValue(id, out petData))
                {
                    CommonLogic.EnableSprite(m_imageReward, Resources.Load<Sprite>(string.Format("Icon/{0}", petData.portrait)));
                }
                else
                {
                    CommonLogic.DisableSprite(m_imageReward);
                }
            }
            else if (costType == CostType.kTreasure)
            {
                TreasureData treasureData = null;
                if (TMonoSingleton<LogicDataManager>.Instance.TreasureDataStorage.TreasureDataDict.TryGetValue(id, out treasureData))
                {
                    CommonLogic.EnableSprite(m_imageReward, Resources.Load<Sprite>(string.Format("Icon/{0}", treasureData.icon)));
                }
                else
                {
                    CommonLogic.DisableSprite(m_imageReward);
                }
            }
            else if (costType == CostType.kPassive)
            {
                PassiveData passiveData = null;
                if (TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict.TryGetValue(id, out passiveData))
                {
                    CommonLogic.EnableSprite(m_imageReward, Resources.Load<Sprite>(string.Format("Icon/{0}", passiveData.icon)));
                }
                else
                {
                    CommonLogic.DisableSprite(m_imageReward);
                }
            }
            else if (costType == CostType.kReviveTicket)
            {
                CommonLogic.EnableSprite(m_imageReward, Resources.Load<Sprite>("Icon/etc/icon_reviveticket"));
            }
            else if (costType == CostType.kSkipADTicket)
            {
                CommonLogic.EnableSprite(m_imageReward, Resources.Load<Sprite>("Icon/item/p_escroll1"));
            }
            else if (costType == CostType.kGradeUpStonePackage)
            {
                CommonLogic.EnableSprite(m_imageReward, m_spriteCostType89);
            }
            else if ((int)(costType - 1) < m_spriteListCostType.Count)
            {
                CommonLogic.EnableSprite(m_imageReward, m_spriteListCostType[((int)costType - 1)]);
            }

            if (string.IsNullOrEmpty(unitString))
            {
                // Amounts of 1 or less show no number, so a single item displays only its icon.
                m_textReward.text = amount > 1 ? CommonLogic.ConvertScalingNumber(amount, costType) : string.Empty;
            }
            // gold amount
            else
            {
                // The unit string becomes a multiplier, e.g. amount 3 with a unit worth 1000 shows
                // the scaled form of 3000, formatted without a cost type.
                var value = amount * CommonLogic.ConvertAlphabetUnitStringToDoubleValue(unitString);
                m_textReward.text = CommonLogic.ConvertScalingNumber(value);
            }
        }
    }
    public void OnClickGetRewardButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        // Only the index is passed, so the listener must map it back to its own post list.
        if(m_selected != null)
        {
            m_selected(m_index);
        }
        // 삭제는 우편함과 합의된 요청에 의해 이벤트 처리하도록 합니다.
    }

}
