/*
 * One row of a character's passive skill list. SetPassiveCharacterDataId fills the row from a
 * PassiveGroupData and the hero. When the passive is unlocked, the row shows its level,
 * description and level-up buttons with computed costs. When it is locked, it shows the unlock
 * condition and, if the unlock has a cost, a paid unlock button. The buttons do not purchase
 * anything themselves: they call back through the three actions given to SetPurchaseEvent, passing
 * the passive id, the group data and this cell. Clicks do nothing until SetPurchaseEvent has been
 * called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

#region CharacterPassiveCell
public class UICharacterPassiveCell : MonoBehaviour
{
    #region Field
    [SerializeField] Image m_imageBackground;
    [SerializeField] CostButton m_goldPurchaseButton;
    [SerializeField] CostButton m_crystalPurchaseButton;
    [SerializeField] Text m_textName;
    [SerializeField] Text m_textDescription;
    [SerializeField] Text m_textButtonDisabled;
    [SerializeField] Text m_textLimit;
    [SerializeField] Text m_textTip;
    
    public Image m_imageIcon;
    [SerializeField] Text m_textLevel;
    [SerializeField] Image m_imageMAX;
    [SerializeField] CostButton m_costButton_10;
    [SerializeField] CostButton m_costButton_Max;

    /// <summary>
    /// m_data is the static table entry for the passive; m_currentPassive is the hero's own state
    /// for it, including its level.
    /// </summary>
    PassiveData m_data;
    Passive m_currentPassive;
    PassiveGroupData m_groupData;
    int m_passiveDataId;

    /// <summary>
    /// The bool is false for a single level-up (Purchase) and true for the paid unlock
    /// (PurchaseForce); both share this callback.
    /// </summary>
    Action<int, PassiveGroupData, bool, UICharacterPassiveCell> m_purchased;
    Action<int, PassiveGroupData, UICharacterPassiveCell>       m_purchased_10;
    Action<int, PassiveGroupData, UICharacterPassiveCell>       m_purchased_Max;

    #endregion

    #region methods
    public void SetPurchaseEvent(
        Action<int, PassiveGroupData, bool, UICharacterPassiveCell> purchased,
        Action<int, PassiveGroupData, UICharacterPassiveCell>       purchased_10,
        Action<int, PassiveGroupData, UICharacterPassiveCell>       purchased_Max)
    {
        m_purchased = purchased;
        m_purchased_10 = purchased_10;
        m_purchased_Max = purchased_Max;
    }
    
    public void SetPassiveCharacterDataId(Hero currentCharacter, PassiveGroupData groupData, bool enable10LevelUpButton, Sprite background)
    {
        m_imageBackground.sprite = background;
        
        m_passiveDataId = groupData.passive_id;
        m_groupData = groupData;
        // The dictionary indexer throws KeyNotFoundException if the passive id has no table entry.
        m_data = TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[groupData.passive_id];
        m_currentPassive = currentCharacter.GetPassive(groupData.passive_id);
        
        // Handlers are bound on every call, so each refresh rebinds the buttons to this cell.
        m_goldPurchaseButton.SetButton(Purchase);
        m_costButton_10.SetButton(Purchase_10);
        m_costButton_Max.SetButton(Purchase_Max);
        m_crystalPurchaseButton.SetButton(PurchaseForce);      
    
        if (CommonLogic.EnableContent((OpenType)groupData.open_type, groupData.open_value, currentCharacter.level) || m_currentPassive.level > 0 || ClientSaveData.CheckEnableCharacterSkill(groupData.passive_id))// 영구스킬이 오픈될수 있는 조건이거나 이미 자동오픈 시킨경우
        {
            m_textButtonDisabled.gameObject.SetActive(false);
			setName(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(m_data.name));
            setLevel(m_currentPassive.level);
            // The tip shows the passive level over the character level, which is the cap for
            // passive levels.
            m_textTip.text = string.Format("Lv.{0}/<size=13>{1}</size>", m_currentPassive.level, currentCharacter.level);
            setDescription(string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(m_data.desc), CommonLogic.GetCurrentPassiveOptionValue(m_data, m_currentPassive.level), CommonLogic.GetCurrentPassiveConditionValue(m_data, m_currentPassive.level), CommonLogic.GetCurrentPassiveTimeValue(m_data, m_currentPassive.level)));
            m_crystalPurchaseButton.gameObject.SetActive(false);
            m_goldPurchaseButton.gameObject.SetActive(true);
			
            // When the passive has caught up with the character level, no level-up is offered. The
            // MAX image appears only at the game's character max level; below that, the limit text
            // is shown.
            if (m_currentPassive.level >= currentCharacter.level)
            {
                m_goldPurchaseButton.gameObject.SetActive(false);
                m_costButton_10.Display(false, false);
                
                if (m_currentPassive.level >= TMonoSingleton<LogicDataManager>.Instance.CharacterLevelDataStorage.CharacterMaxLevel)
                {
                    m_imageMAX.gameObject.SetActive(true);
                    m_textLimit.gameObject.SetActive(false);
                }
                else
                {
                    m_imageMAX.gameObject.SetActive(false);
                    m_textLimit.gameObject.SetActive(true);
                }
                
                m_costButton_Max.Display(false, false);
            }
            else
            {
                var costType = (CostType)m_data.levelup_cost_type;
                
                if(costType == CostType.kCrystal)
                {
                    // Crystal costs grow linearly: levelup_cost 10, add 5, level 3 gives 10 + 5 ×
                    // 3 = 25.
                    double cost = m_data.levelup_cost + (m_data.levelup_cost_add * m_currentPassive.level);                
                    m_goldPurchaseButton.SetCost((CostType)m_data.levelup_cost_type, cost);
                }
                else
                {
                    // Other cost types grow geometrically, with add read as a percent. For
                    // example, cost 100, add 110 and level 2 give 100 × 1.1² = 121. A player rate
                    // of 10 then gives 108.9, and a flat value of 5 gives 103.9.
                    double cost = m_data.levelup_cost * Math.Pow((m_data.levelup_cost_add * 0.01), m_currentPassive.level);
                    cost -= cost * (TMonoSingleton<UserManager>.Instance.userPlayer.adjustUpgradeCharacterPassiveRateValue * 0.01);
                    cost -= (TMonoSingleton<UserManager>.Instance.userPlayer.adjustUpgradeCharacterPassiveValue);
                    m_goldPurchaseButton.SetCost((CostType)m_data.levelup_cost_type, cost);
                }
                
                m_goldPurchaseButton.gameObject.SetActive(true);
                m_imageMAX.gameObject.SetActive(false);
                m_textLimit.gameObject.SetActive(false);

                if (enable10LevelUpButton)
                {
                    var maxLevel = m_currentPassive.data.max_level;
                    // Both multi-level targets are capped by the character level; Max looks up to
                    // 100 levels ahead.
                    var level10 = Math.Min(m_currentPassive.level + 10, currentCharacter.level);
                    var levelMax = Math.Min(m_currentPassive.level + 100, currentCharacter.level);

                    double cost10 = 0;
                    double costMax = 0;

                    if(costType == CostType.kCrystal)
                    {
                        // Sums the cost of every level from current + 1 to levelMax, using index -
                        // 1 as the level being left, which matches the single-level formula.
                        // Example: current 3 and character level 20 give level10 13 and levelMax
                        // 20. cost10 sums levels 4 to 13, while costMax sums levels 4 to 20.
                        for (var index = m_currentPassive.level + 1; index <= levelMax; ++index)
                        {
                            if(index <= level10)
                            {
                                cost10 += m_data.levelup_cost + (m_data.levelup_cost_add * (index - 1));
                            }

                            costMax += m_data.levelup_cost + (m_data.levelup_cost_add * (index - 1));
                        }
                    }
                    else
                    {
                        for (var index = m_currentPassive.level + 1; index <= levelMax; ++index)
                        {
                            var cost = m_data.levelup_cost * Math.Pow((double)m_data.levelup_cost_add * 0.01, index - 1);
                            
                            if(index <= level10)
                            {
                                // The player's rate and flat reductions are applied to each level
                                // separately, not once to the total.
                                cost10 += cost - (cost * (TMonoSingleton<UserManager>.Instance.userPlayer.adjustUpgradeCharacterPassiveRateValue * 0.01)) - (TMonoSingleton<UserManager>.Instance.userPlayer.adjustUpgradeCharacterPassiveValue);
                            }

                            costMax += cost - (cost * (TMonoSingleton<UserManager>.Instance.userPlayer.adjustUpgradeCharacterPassiveRateValue * 0.01)) - (TMonoSingleton<UserManager>.Instance.userPlayer.adjustUpgradeCharacterPassiveValue);
                        }
                    }
                    
                    // The +10 button needs more than one level to gain and an affordable total.
                    // Its label shows the real gain: with 7 levels left it reads "+Lv.7". The Max
                    // button then stays hidden, because it needs more than 10 levels.
                    if ((level10 - m_currentPassive.level) > 1 && TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost10))
                    {
                        m_costButton_10.SetCost(costType, cost10);
                        m_costButton_10.SetName(string.Format("+Lv.{0}", (level10 - m_currentPassive.level)));
                        m_costButton_10.Display(true, true);
                    }
                    else
                    {
                        m_costButton_10.Display(false, false);
                    }

                    if ((levelMax - m_currentPassive.level) > 10 && TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, costMax))
                    {
                        m_costButton_Max.SetCost(costType, costMax);
                        m_costButton_Max.SetName(string.Format("+Lv.{0}", (levelMax - m_currentPassive.level)));
                        m_costButton_Max.Display(true, true);
                    }
                    else
                    {
                        m_costButton_Max.Display(false, false);
                    }
                }
                else
                {
                    m_costButton_10.Display(false, false);
                    m_costButton_Max.Display(false, false);
                }
            }
            
            // The single level-up button is always labelled "+Lv.1" in the unlocked case, even
            // when it is hidden.
            m_goldPurchaseButton.SetName("+Lv.1");
        }
        else
        {
			setName(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(m_data.name));
            // Locked passives show no level text, and the description uses level 1 values as a
            // preview.
            setLevel(0);
            m_textTip.text = string.Format("Lv.{0}/<size=12>{1}</size>", 0, currentCharacter.level);
            setDescription(string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(m_data.desc), CommonLogic.GetCurrentPassiveOptionValue(m_data, 1), CommonLogic.GetCurrentPassiveConditionValue(m_data, 1), CommonLogic.GetCurrentPassiveTimeValue(m_data, 1)));
            setDisablePurchaseButtons((OpenType)m_groupData.open_type, m_groupData.open_value, (CostType)m_groupData.open_cost_type, groupData.open_cost);

            m_goldPurchaseButton.gameObject.SetActive(false);
            m_costButton_10.Display(false, false);
            m_costButton_Max.Display(false, false);
            m_imageMAX.gameObject.SetActive(false);
            m_textLimit.gameObject.SetActive(false);
        }
        
        // The icon is loaded from Resources at "Icon/<icon>" on every refresh, in both cases.
        m_imageIcon.sprite = Resources.Load<Sprite>(string.Format("Icon/{0}", m_data.icon));
    }

    /// <summary>
    /// Picks the localized unlock text for the open type and formats it with the group's
    /// open_value; any other open type leaves the text empty. With no open cost, only the plain
    /// text is shown. Otherwise the text becomes the label of the crystal button, which also shows
    /// the unlock cost.
    /// </summary>
    void setDisablePurchaseButtons(OpenType type, int condition, CostType costType, double cost)
    {
        string openText = string.Empty;
        if (type == OpenType.kNormalDungeonLevel)
        {
            openText = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("character.passive.open.1"), m_groupData.open_value);
        }
        else if (type == OpenType.kReincarnationCount)
        {
            openText = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("character.passive.open.2"), m_groupData.open_value);
        }
        else if (type == OpenType.kCrystal)
        {
            openText = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("character.passive.open.3"), m_groupData.open_value);
        }
        else if (type == OpenType.kCharacterLevel)
        {
            openText = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("character.passive.open.4"), m_groupData.open_value);
        }
        
        if(costType == CostType.kNone)
        {
            m_textButtonDisabled.text = openText;
            m_textButtonDisabled.gameObject.SetActive(true);
            m_crystalPurchaseButton.gameObject.SetActive(false);
        }
        else
        {
            m_crystalPurchaseButton.SetName(openText);
            m_textButtonDisabled.gameObject.SetActive(false);
            m_crystalPurchaseButton.SetCost(costType, cost);
            m_crystalPurchaseButton.gameObject.SetActive(true);
        }
    }
            
    void setName(string name)
    {
        m_textName.text = name;
    }
    
    void setLevel(int level)
    {
        // Levels of 0 or below show no text.
        m_textLevel.text =  level <= 0 ? string.Empty : string.Format("Lv.{0}", level);
    }

    void setDescription(string description)
    {
        m_textDescription.text = description;
    }
    
    public void Purchase()
    {
        if(m_purchased != null)
        {
            m_purchased(m_passiveDataId, m_groupData, false, this);
        }
    }
    
    public void Purchase_10()
    {
        if(m_purchased_10 != null)
        {
            m_purchased_10(m_passiveDataId, m_groupData, this);
        }
    }
    
    public void Purchase_Max()
    {
        if(m_purchased_Max != null)
        {
            m_purchased_Max(m_passiveDataId, m_groupData, this);
        }
    }

    public void PurchaseForce()
    {
        if(m_purchased != null)
        {
            m_purchased(m_passiveDataId, m_groupData, true, this);
        }
    }
    #endregion
}
#endregion
