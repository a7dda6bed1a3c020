/*
 * Renders one row of the treasure level list and relays its clicks. UITreasureLevel injects the
 * level-up and selection callbacks, then calls SetTreasure. SetTreasure shows the name, level and
 * passive text and prices the one-level button. When asked, it also builds +10 and Max buttons
 * priced with the same per-level formulas the list uses to charge. Select, Select_10, Select_Max
 * and SelectCell pass the stored treasure to those callbacks, plus this cell for the level-up
 * ones.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using PelbeLor.Library;

public class UITreasureLevelCell : MonoBehaviour
{
    /// <summary>
    /// Public so the list can parent the level-up effect to this icon.
    /// </summary>
    public Image         m_treasureIcon;
    [SerializeField]
    private Image        m_imageBackground;

    [SerializeField]
    private CostButton   m_buttonLevelUp;

    [SerializeField]
    private CostButton   m_buttonLevelUp_10;

    [SerializeField]
    private CostButton   m_buttonLevelUp_Max;

    [SerializeField]
    private Text         m_textName;

    [SerializeField]
    private Text         m_textDescription;

    [SerializeField]
    private Text         m_textLevel;

    [SerializeField]
    private Text         m_textMAX;

    [SerializeField]
    private Text         m_textTip;

    private Treasure     m_treasure;
    
    /// <summary>
    /// Callbacks from the owning list; each Select method calls its own one and does nothing if it
    /// is null.
    /// </summary>
    private Action<Treasure, UITreasureLevelCell> m_levelUpSelected;
    private Action<Treasure, UITreasureLevelCell> m_levelUpSelected_10;
    private Action<Treasure, UITreasureLevelCell> m_levelUpSelected_Max;

    private Action<Treasure> m_cellSelected;

    public void SetLevelUpSelectedEvent(Action<Treasure, UITreasureLevelCell> selected, Action<Treasure, UITreasureLevelCell> selected_10, Action<Treasure, UITreasureLevelCell> selected_Max)
    {
        m_levelUpSelected = selected;
        m_levelUpSelected_10 = selected_10;
        m_levelUpSelected_Max = selected_Max;
    }

    public void SetCellSelectedEvent(Action<Treasure> selected)
    {
        m_cellSelected = selected;
    }

    /// <summary>
    /// enable10LevelUpButton gates both the +10 and the Max buttons; the list passes true only for
    /// the treasure it last leveled.
    /// </summary>
    public void SetTreasure(Treasure treasure, bool enable10LevelUpButton, Sprite background)
    {
        m_imageBackground.sprite = background;

        m_treasure = treasure;
        setIcon(m_treasure.data.icon);

        string passiveDescription = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(treasure.passive.data.desc),
            CommonLogic.GetCurrentPassiveOptionValue(treasure.passive.data, treasure.passive.level),
            CommonLogic.GetCurrentPassiveConditionValue(treasure.passive.data, treasure.passive.level),
            CommonLogic.GetCurrentPassiveTimeValue(treasure.passive.data, treasure.passive.level));

        // 유물 설명
       setDescription(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(treasure.data.name), string.Format("Lv.{0}", treasure.passive.level), passiveDescription);

        // 버튼
        m_buttonLevelUp.SetName("+ Lv.1");
        // At max level the one-level button is replaced by the MAX label; otherwise the button
        // gets its click handler and the GetLevelUpCost price.
        if (treasure.passive.IsMaxLevel())
        {
            m_textMAX.gameObject.SetActive(true);
            m_buttonLevelUp.gameObject.SetActive(false);
        }
        else
        {
            m_buttonLevelUp.SetButton(Select);
            m_buttonLevelUp.SetCost((CostType)treasure.passive.data.levelup_cost_type, treasure.GetLevelUpCost());
            m_buttonLevelUp.gameObject.SetActive(!treasure.passive.IsMaxLevel());

            m_buttonLevelUp.gameObject.SetActive(true);
            m_textMAX.gameObject.SetActive(false);
        }
        // Shows current over max level, with the max in a smaller rich-text size.
        m_textTip.text = string.Format("Lv.{0}/<size=12>{1}</size>", treasure.passive.level, treasure.passive.data.max_level);

        if (enable10LevelUpButton && !treasure.passive.IsMaxLevel())
        {
            CostType costType = (CostType)treasure.passive.data.levelup_cost_type;
            double cost = 0.0;
            // Two caps: ten levels for +10 and a hundred for Max, both clamped to max_level. A
            // single loop runs to the larger cap, adding every level to cost_max but only levels
            // within the ten-level cap to cost.
            int maxLevel = Mathf.Min(treasure.passive.level + 10, treasure.passive.data.max_level);
            int maxLevel_Max = Mathf.Min(treasure.passive.level + 100, treasure.passive.data.max_level);
            double cost_max = 0.0;

            if (costType == CostType.kCrystal)
            {
                for (int i = treasure.passive.level + 1; i <= maxLevel_Max; ++i)
                {
                    if (i <= maxLevel)
                    {
                        cost += treasure.passive.data.levelup_cost + (treasure.passive.data.levelup_cost_add * (i-1));
                    }
                    cost_max += treasure.passive.data.levelup_cost + (treasure.passive.data.levelup_cost_add * (i-1));
                }
            }
            else
            {
                for (int i = treasure.passive.level + 1; i <= maxLevel_Max; ++i)
                {
                    if (i <= maxLevel)
                    {
                        cost += treasure.passive.data.levelup_cost * System.Math.Pow((double)treasure.passive.data.levelup_cost_add * 0.01, i - 1);
                    }
                    cost_max += treasure.passive.data.levelup_cost * System.Math.Pow((double)treasure.passive.data.levelup_cost_add * 0.01, i - 1);
                }
            }
            // +10 appears only when it gains more than one level and the player can pay; at level
            // 99 of 100 the gain is 1, so only the single button remains.
            if (maxLevel - treasure.passive.level > 1 && TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost))
            {
                
                m_buttonLevelUp_10.SetCost(costType, cost);
                m_buttonLevelUp_10.SetButton(Select_10);
                m_buttonLevelUp_10.SetName(string.Format("+Lv.{0}", maxLevel - treasure.passive.level));
                m_buttonLevelUp_10.Display(true, true);
            }
            else
            {
                m_buttonLevelUp_10.Display(false, false);
            }
            // Max appears only when it gains more than ten levels; at level 95 of 100 both caps
            // land on 100, so +Lv.5 is shown and Max is hidden.
            if (maxLevel_Max - treasure.passive.level > 10 && TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost_max))
            {
                m_buttonLevelUp_Max.SetCost(costType, cost_max);
                m_buttonLevelUp_Max.SetButton(Select_Max);
                m_buttonLevelUp_Max.SetName(string.Format("+Lv.{0}", maxLevel_Max - treasure.passive.level));
                m_buttonLevelUp_Max.Display(true, true);
            }
            else
            {
                m_buttonLevelUp_Max.Display(false, false);
            }
        }
        else
        {
            // Rows other than the last leveled one, and rows at max level, show neither
            // multi-level button.
            m_buttonLevelUp_10.Display(false, false);
            m_buttonLevelUp_Max.Display(false, false);
        }
    }

    private void setIcon(string iconName)
    {
        m_treasureIcon.sprite = Resources.Load<Sprite>(string.Format("Icon/{0}", iconName));
    }

    private void setDescription(string name, string level, string description)
    {
        m_textName.text = name;

        m_textLevel.text = level;

        m_textDescription.text = description;
    }

    /// <summary>
    /// Handed to the one-level CostButton; passes this cell along so the handler can place its
    /// effect here.
    /// </summary>
    public void Select()
    {
        if (m_levelUpSelected != null)
        {
            m_levelUpSelected(m_treasure, this);
        }
    }

    public void Select_10()
    {
        if (m_levelUpSelected_10 != null)
        {
            m_levelUpSelected_10(m_treasure, this);
        }
    }

    public void Select_Max()
    {
        if (m_levelUpSelected_Max != null)
        {
            m_levelUpSelected_Max(m_treasure, this);
        }
    }

    /// <summary>
    /// Passes only the treasure; the list opens the detail view with it.
    /// </summary>
    public void SelectCell()
    {
        if (m_cellSelected != null)
        {
            m_cellSelected(m_treasure);
        }
    }
}
