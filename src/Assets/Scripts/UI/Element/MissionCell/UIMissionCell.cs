/*
 * Fills one mission row. SetMission picks the reward icon and count text from the reward type and
 * writes progress as current over goal. It then decides which of the claim button, the disabled
 * button and the completed label to show, from progress and the received flag.
 * OnClickGetRewardButton plays a click sound and hands the stored index to the callback given to
 * SetSelectedEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UIMissionCell : MonoBehaviour
{
    #region [editor]
    [SerializeField]
    private Image                       m_imageBackground     = null;        
    
    [SerializeField]
    private Image                       m_imageReward         = null;
    [SerializeField]
    private List<Sprite>                m_spriteListCostType  = null;
    [SerializeField]
    private Text                        m_textReward          = null;
    [SerializeField]
    private Text                        m_textDescription     = null;
    [SerializeField]
    private Text                        m_textProgress        = null;
    [SerializeField]
    private Button                      m_buttonEnable        = null;
    [SerializeField]
    private Button                      m_buttonDisable        = null;
    [SerializeField]
    private Text                        m_textComplete         = null;
    #endregion [editor]

    #region [private-function]
    private Action<int>                 m_selected            = null;    
    private int                         m_index               = 0;
    #endregion [private-function]

    #region [public-function]

    /// <summary>
    /// Applies the sprite right away rather than storing it for later.
    /// </summary>
    public void SetBackgroundSprite(Sprite sprite)
    {
        CommonLogic.EnableSprite(m_imageBackground, sprite);
    }

    public void SetSelectedEvent(Action<int> selected)
    {
        m_selected = selected;
    }

    /// <summary>
    /// current is a BigInteger compared directly with goal_count; rewardReceived takes priority
    /// over completion when the buttons are chosen.
    /// </summary>
    public void SetMission(int index, MissionData missionData, PelbeLor.Library.BigInteger current, bool rewardReceived)
    {
        m_index = index;

        CostType rewardType = (CostType)missionData.reward_type;
        if (rewardType == CostType.kPet)
        {
            PetData petData = LogicDataManager.Instance.PetDataStorage.PetDataDict[missionData.reward_id];
            CommonLogic.EnableSprite(m_imageReward, Resources.Load<Sprite>(string.Format("Icon/{0}", petData.portrait)));

            // Pet, treasure and passive rewards load their icon from Resources under Icon/ after a
            // lookup by reward_id; the count shows only above 1, with group separators from the n0
            // format.
            m_textReward.text = (missionData.reward_count > 1) ? missionData.reward_count.ToString("n0") : string.Empty;
        }
        else if (rewardType == CostType.kTreasure)
        {
            TreasureData treasureData = LogicDataManager.Instance.TreasureDataStorage.TreasureDataDict[missionData.reward_id];
            CommonLogic.EnableSprite(m_imageReward, Resources.Load<Sprite>(string.Format("Icon/{0}", treasureData.icon)));

            m_textReward.text = (missionData.reward_count > 1) ? missionData.reward_count.ToString("n0") : string.Empty;
        }
        else if (rewardType == CostType.kPassive)
        {
            PassiveData passiveData = LogicDataManager.Instance.PassiveDataStorage.PassiveDataDict[missionData.reward_id];
            CommonLogic.EnableSprite(m_imageReward, Resources.Load<Sprite>(string.Format("Icon/{0}", passiveData.icon)));

            m_textReward.text = (missionData.reward_count > 1) ? missionData.reward_count.ToString("n0") : string.Empty;
        }
        else if (rewardType == CostType.kReviveTicket)
        {
            CommonLogic.EnableSprite(m_imageReward, Resources.Load<Sprite>("Icon/etc/icon_reviveticket"));
            // Revive and skip-ad tickets use fixed icon paths and always show their count, even a
            // count of 1.
            m_textReward.text = missionData.reward_count.ToString("n0");
        }
        else if (rewardType == CostType.kSkipADTicket)
        {
            CommonLogic.EnableSprite(m_imageReward, Resources.Load<Sprite>("Icon/item/p_escroll1"));
            m_textReward.text = missionData.reward_count.ToString("n0");
        }
        else if ((int)rewardType < m_spriteListCostType.Count + 1)
        { 
            CommonLogic.EnableSprite(m_imageReward, m_spriteListCostType[(int)rewardType-1]);            
            m_textReward.text = CommonLogic.ConvertScalingNumber(missionData.reward_count, rewardType);
        }
           
        m_textProgress.text = string.Format("{0:0}/{1:0}", current, missionData.goal_count);
        m_textComplete.gameObject.SetActive(rewardReceived);

        m_textDescription.text = LogicDataManager.Instance.StringBagStorage.GetString(missionData.desc); 

        // Example: current 10 and goal 10 with rewardReceived false shows the claim button;
        // current 7 shows the disabled button; a received mission hides both buttons and shows the
        // completed label.
        bool completed = current >= missionData.goal_count;

        m_buttonEnable.gameObject.SetActive(rewardReceived ? false : completed);
        m_buttonDisable.gameObject.SetActive(!rewardReceived && !completed);
    }

    #endregion [public-function]

    #region [private-function]
    public void OnClickGetRewardButton()
    {
        // The sound plays even when no callback is set.
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        if (m_selected != null)
        {
            m_selected(m_index);
        }
    }
    #endregion [private-function]
}
