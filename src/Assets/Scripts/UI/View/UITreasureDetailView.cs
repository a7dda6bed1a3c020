/*
 * Shows one treasure's portrait, name, level and passive text, and lets the player sell it or
 * switch the passive readout between its current level and its maximum level. SetTreasure fills
 * every widget and stores the treasure and both flags. OnClickMaxLevelButton reuses those stored
 * values to redraw with the level mode flipped. OnClickSellButton prices the sale and asks for
 * confirmation through a popup. On confirmation it removes the treasure, pays the player, closes
 * this view and refreshes the linked level list if that list is showing.
 */
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;
using System.Text;

public class UITreasureDetailView : MonoBehaviour
{
    [SerializeField]
    private Image           m_imagePortrait;
    [SerializeField]
    private Text            m_textName;
    [SerializeField]
    private Text            m_textLevel;
    [SerializeField]
    private Text            m_textPassiveName;
    [SerializeField]
    private Text            m_textPassiveDescription;

    [SerializeField]
    private Button          m_buttonSell;

    [SerializeField]
    private UITreasureLevel m_levelView;
    [SerializeField]
    private Text            m_textMaxLevelButton;


    /// <summary>
    /// Treasure last passed to SetTreasure; the sell and max-level handlers act on it, so
    /// SetTreasure must run before either button is clicked.
    /// </summary>
    private Treasure        m_treasure;

    /// <summary>
    /// Both flags are kept from the last SetTreasure call so OnClickMaxLevelButton can redraw with
    /// the mode flipped and the sell button's visibility unchanged.
    /// </summary>
    private bool m_isMaxLevel;
    private bool m_enableSellButton;

    
	public void Display(bool display)
	{
        gameObject.SetActive(display);
	}
    
    public void SetTreasure(Treasure treasure, bool enableSellButton, bool isMaxLevel = false)
    {
        m_isMaxLevel = isMaxLevel;
        m_enableSellButton = enableSellButton;
        m_treasure = treasure;

        // This level drives every number below: in max mode it is the passive data's max_level,
        // otherwise the treasure's own passive level, so the description reads the stats the
        // treasure has at that level.
        int level = isMaxLevel ? treasure.passive.data.max_level : treasure.passive.level;

        CommonLogic.EnableSprite(m_imagePortrait, Resources.Load<Sprite>(string.Format("Icon/{0}", treasure.data.icon)));
        m_textLevel.text = string.Format("Lv.{0}", level);
        m_textName.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(treasure.data.name);
        m_textPassiveName.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(treasure.passive.data.name);
        
        // The localized description is a format string whose placeholders {0}, {1} and {2} receive
        // the option, condition and time values computed for the chosen level.
        string passiveDescription = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(treasure.passive.data.desc),
            CommonLogic.GetCurrentPassiveOptionValue(treasure.passive.data, level),
            CommonLogic.GetCurrentPassiveConditionValue(treasure.passive.data, level),
            CommonLogic.GetCurrentPassiveTimeValue(treasure.passive.data, level));
        m_textPassiveDescription.text = passiveDescription;

        // The toggle's label names the mode a click switches to: while max values are shown it
        // offers the current level, otherwise the max level.
        m_textMaxLevelButton.text = isMaxLevel ? TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("button_level_now") :
                                                 TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("button_level_max");

        m_buttonSell.gameObject.SetActive(enableSellButton);
    }

	public void OnClickCloseButton()
	{
        gameObject.SetActive(false);
	}

    public void OnClickSellButton()
    {
        CostType type = (CostType)m_treasure.data.sell_reward_type;
        double cost = m_treasure.data.sell_reward;
       
        // Sale price is the base reward scaled by the player's percentage bonus, plus a flat
        // bonus; with sell_reward 100, rate 20 and flat 5 this gives 100 × 1.2 + 5 = 125.
        cost = (cost * (1 + TMonoSingleton<UserManager>.Instance.userPlayer.adjustRewardSoulStoneFromSoldTreasureRateValue * 0.01)) + TMonoSingleton<UserManager>.Instance.userPlayer.adjustRewardSoulStoneFromSoldTreasureValue;

        PopupViewDelegate popupViewDelegate = new PopupViewDelegate();
        // Only button index 1 confirms the sale; any other index leaves the treasure and currency
        // untouched. The handler reads m_treasure when clicked, while type and cost are fixed
        // here.
        popupViewDelegate.ButtonClicked += (int index) =>
        {
            if (index == 1)
            {
                // The treasure is dropped from the user's list and its stored data removed before
                // the reward is added; the currency change is then recorded with the treasure id
                // as its option.
                TMonoSingleton<UserManager>.Instance.userTreasure.RemoveTreasure(m_treasure);
                m_treasure.RemoveTreasureData();

                TMonoSingleton<UserManager>.Instance.AddCost(type, cost);
                DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetAddCostCategory(type), AnalyticsAction.Sell_Treasure, string.Empty, cost);

                ConsumeCostData costData = new ConsumeCostData();
                costData.type = type;
                costData.cost = cost;
                costData.description = "유물 판매";
                costData.option = m_treasure.id.ToString();

                TMonoSingleton<UserManager>.Instance.ChangeCost(costData);

                OnClickCloseButton();

                // The level list is refreshed only while visible; the default argument also clears
                // its remembered last-leveled treasure id.
                if (m_levelView.gameObject.activeSelf)
                {
                    m_levelView.RefreshScrollView();
                }
            }
        };
        // The popup receives the computed type and cost, so the amount it displays matches what
        // the confirm handler pays.
        TMonoSingleton<UIManager>.Instance.PopupController.DisplaySellPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_treasure_sell"),
                                                                            TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_treasure_sell"),
                                                                            true,
                                                                            type,
                                                                            cost,
                                                                            false,
                                                                            CostType.kCrystal,
                                                                            0.0,
                                                                            popupViewDelegate);
        return;
    }

    public void OnClickMaxLevelButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        // Re-running SetTreasure with the stored sell flag and the inverted mode redraws every
        // field, including the toggle label.
        SetTreasure(m_treasure, m_enableSellButton, !m_isMaxLevel);
    }
}
