/*
 * Fills one day cell of an attendance reward grid. SetAttendanceRewardData picks the reward icon
 * and name from the reward type, then writes the count and the day label. It then styles the cell
 * as completed, today or upcoming by comparing its index with the current day number. The
 * background for days not yet done comes from SetBackgroundSprite, so that call has to come before
 * the data call to show. OnClickGetRewardButton hands the stored index back to the callback given
 * to SetSelectedEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UIAttendanceCell : MonoBehaviour
{
    #region [editor]
    [SerializeField]
    private Image                       m_imageBackground        = null;

    [SerializeField]
    private Image                       m_imageReward            = null;
    [SerializeField]
    private List<Sprite>                m_spriteListCostType     = null;
    [SerializeField]
    private Text                        m_textRewardCount        = null;
    [SerializeField]
    private Text                        m_textNumber             = null;
    [SerializeField]
    private Text                        m_textReward             = null;
    [SerializeField]
    private Button                      m_buttonEnable           = null;
    [SerializeField]
    private Text                        m_textCompletion         = null;

    [SerializeField]
    private Sprite                      m_spriteEnableButton     = null;
    [SerializeField]
    private Sprite                      m_spriteDisableButton    = null;
    [SerializeField]
    private Sprite                      m_spriteDisableBackground= null;
    [SerializeField]
    private Material                   m_materialGrayscale      = null;
    #endregion [editor]

    #region private function

    /// <summary>
    /// Background for cells not yet completed; it is only read inside SetAttendanceRewardData, so a
    /// sprite set after that call shows only on the next call.
    /// </summary>
    private Sprite                      m_spriteEnableBackground = null;

    private Action<int>                 m_selected               = null;
    /// <summary>
    /// Zero-based day index of this cell, stored by SetAttendanceRewardData and passed back on
    /// click.
    /// </summary>
    private int                         m_index                  = 0;

    #endregion
    #region [public-function]
    public void SetBackgroundSprite(Sprite sprite)
    {
        m_spriteEnableBackground = sprite;
    }

    public void SetSelectedEvent(Action<int> selected)
    {
        m_selected = selected;
    }

    /// <summary>
    /// index is zero-based and currentNumber counts the days already done, so with currentNumber 3,
    /// cells 0 to 2 show as completed, cell 3 is today and cells 4 and up are upcoming; canRecieve
    /// only affects today's cell.
    /// </summary>
    public void SetAttendanceRewardData(int index, AttendanceRewardData rewardData, int currentNumber, bool canRecieve)
    {
        m_index = index;

        CostType rewardType = (CostType)rewardData.reward_type;
        if (rewardType == CostType.kPet)
        {
            // Pet, treasure and passive rewards look up their data by reward_id and load the icon
            // from Resources under Icon/; the dictionary indexer throws if the id is missing.
            PetData petData = LogicDataManager.Instance.PetDataStorage.PetDataDict[rewardData.reward_id];
            CommonLogic.EnableSprite(m_imageReward, Resources.Load<Sprite>(string.Format("Icon/{0}", petData.portrait)));

            m_textReward.text = LogicDataManager.Instance.StringBagStorage.GetString(petData.name);
        }
        else if (rewardType == CostType.kTreasure)
        {
            TreasureData treasureData = LogicDataManager.Instance.TreasureDataStorage.TreasureDataDict[rewardData.reward_id];
            CommonLogic.EnableSprite(m_imageReward, Resources.Load<Sprite>(string.Format("Icon/{0}", treasureData.icon)));

            m_textReward.text = LogicDataManager.Instance.StringBagStorage.GetString(treasureData.name);
        }
        else if (rewardType == CostType.kPassive)
        {
            PassiveData passiveData = LogicDataManager.Instance.PassiveDataStorage.PassiveDataDict[rewardData.reward_id];
            CommonLogic.EnableSprite(m_imageReward, Resources.Load<Sprite>(string.Format("Icon/{0}", passiveData.icon)));

            m_textReward.text = LogicDataManager.Instance.StringBagStorage.GetString(passiveData.name);
        }
        else
        {
            // Other types take the inspector sprite at position type minus one, only when the type
            // value is below the list count; for example type 2 with five sprites uses element 1.
            // Otherwise the icon is left as it was.
            if ((int)rewardType < m_spriteListCostType.Count)
            {
                CommonLogic.EnableSprite(m_imageReward, m_spriteListCostType[(int)rewardType-1]);
            }

            setRewardText(rewardType);
        }

        // A count of 0 or 1 leaves the text empty; larger counts go through the scaling formatter
        // for that reward type.
        m_textRewardCount.text = (rewardData.reward_count <= 1) ? string.Empty : CommonLogic.ConvertScalingNumber(rewardData.reward_count, rewardType);
        // The day label is one-based, so index 0 shows 1 followed by the localized day unit.
        m_textNumber.text = string.Format("{0} {1}", (index+1).ToString(), LogicDataManager.Instance.StringBagStorage.GetString("ui_attendancedayunit"));
        
        if (index < currentNumber)
        {
            m_textCompletion.gameObject.SetActive(true);
            m_buttonEnable.gameObject.SetActive(false);

            CommonLogic.EnableSprite(m_imageBackground, m_spriteDisableBackground);
            // Completed days get the disabled background and a grayscale reward icon; the other
            // branch sets the material back to null, so a reused cell loses the grayscale.
            m_imageReward.material = m_materialGrayscale;
        }
        else
        {
            m_textCompletion.gameObject.SetActive(false);
            m_buttonEnable.gameObject.SetActive(true);

            CommonLogic.EnableSprite(m_imageBackground, m_spriteEnableBackground);
            m_imageReward.material = null;

            if (index == currentNumber)
            {
                // Today's button looks and acts enabled only when canRecieve is true; upcoming
                // days always get the disabled sprite and a non-interactive button.
                m_buttonEnable.image.sprite = (canRecieve == false) ? m_spriteDisableButton : m_spriteEnableButton;
                m_buttonEnable.enabled = canRecieve;
            }
            else
            {
                m_buttonEnable.image.sprite = m_spriteDisableButton;
                m_buttonEnable.enabled = false;
            }
        }
    }

    #endregion [public-function]

    #region [private-function]

    /// <summary>
    /// Maps each currency reward type to a localized name; any type not listed gets empty text.
    /// </summary>
    private void setRewardText(CostType costType)
    {
        if (costType == CostType.kGold)
        {
            m_textReward.text = LogicDataManager.Instance.StringBagStorage.GetString("currency_gold");
        }
        else if (costType == CostType.kCrystal)
        {
            m_textReward.text = LogicDataManager.Instance.StringBagStorage.GetString("currency_crystal");
        }
        else if (costType == CostType.kGoldenKey)
        {
            m_textReward.text = LogicDataManager.Instance.StringBagStorage.GetString("currency_goldenkey");
        }
        else if (costType == CostType.kSoulStone)
        {
            m_textReward.text = LogicDataManager.Instance.StringBagStorage.GetString("currency_soulstone");
        }
        else if (costType == CostType.kHammer)
        {
            m_textReward.text = LogicDataManager.Instance.StringBagStorage.GetString("currency_hammer");
        }
        else if (costType == CostType.kSword)
        {
            m_textReward.text = LogicDataManager.Instance.StringBagStorage.GetString("currency_sword");
        }
        else if (costType == CostType.kBow)
        {
            m_textReward.text = LogicDataManager.Instance.StringBagStorage.GetString("currency_bow");
        }
        else if (costType == CostType.kWand)
        {
            m_textReward.text = LogicDataManager.Instance.StringBagStorage.GetString("currency_wand");
        }
        else
        {
            m_textReward.text = string.Empty;
        }
    }

    /// <summary>
    /// Does nothing when no callback was set.
    /// </summary>
    public void OnClickGetRewardButton()
    {
        if (m_selected != null)
        {
            m_selected(m_index);
        }
    }

    #endregion [private-function]
}
