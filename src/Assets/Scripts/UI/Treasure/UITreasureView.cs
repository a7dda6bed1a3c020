/*
 * Hosts the treasure screen's two tabs, level and store, plus a detail panel. Enabling the object
 * subscribes to the tab view and switches to the level tab. Each tab change initializes the chosen
 * subview, sets which three currencies the game UI's cost bar shows, and closes the detail panel.
 * Back presses close the detail panel first. The inventory-slot button runs a crystal purchase
 * through a confirmation popup.
 */
using UnityEngine;

public class UITreasureView : MonoBehaviour
{
    #region [editor]

    [SerializeField]
    private TabView    m_tabView         = null;

    [SerializeField]
    private UITreasureLevel m_levelView       = null;

    [SerializeField]
    private UITreasureDetailView m_detailView      = null;

    [SerializeField]
    private UITreasureStore m_storeView       = null;
    #endregion

    /// <summary>
    /// The values are cast to int and used as tab indices, so Level is tab 0 and Store is tab 1.
    /// </summary>
    public enum TabType
    {
        Level,
        Store,
    }

    #region [life-cycle]

    private void OnEnable()
    {
        m_tabView.TabChanged += tabChanged;
        // Subscribing first means any TabChanged raised by this Tab call reaches tabChanged;
        // OnDisable removes the handler, so repeated enables don't add it twice.
        m_tabView.Tab((int)TabType.Level, false);
    }

    private void OnDisable()
    {
        m_tabView.TabChanged -= tabChanged;
    }

    #endregion //[life-cycle]

    #region [public-function]

    public void Tab(TabType type)
    {
        m_tabView.Tab((int) type, false);
    }

    public void Initialize()
    {
        m_tabView.Initialize(true);
    }

    /// <summary>
    /// Returns true when it used the press to close an open detail panel; false lets the caller
    /// handle the press.
    /// </summary>
    public bool OnBackPressed()
    {
        if (m_detailView.gameObject.activeSelf)
        {
            m_detailView.Display(false);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Only the active subviews are refreshed; the level view is passed true and the store view
    /// false.
    /// </summary>
    public void RefreshView()
    {
        if (m_levelView.gameObject.activeSelf)
        {
            m_levelView.RefreshScrollView(true);
        }

        if (m_storeView.gameObject.activeSelf)
        {
            m_storeView.RefreshScrollView(false);
        }
    }

    #endregion //[public-function]

    #region [private-function]

    /// <summary>
    /// The game UI is fetched from UIManager and cast to UIGame, so it must be present in the
    /// current scene; an index outside the enum skips both cases but still closes the detail panel.
    /// </summary>
    private void tabChanged(int tabIndex, bool refresh)
    {
        switch (((TabType)tabIndex))
        {
            case TabType.Level:
            {
                m_levelView.Initialize();
                (UIManager.Instance.GetUI(UIType.kGame) as UIGame).costView.Display(CostType.kGold, 
                                                                                    CostType.kGoldenKey, 
                                                                                    CostType.kCrystal);
            }
            break;

            case TabType.Store:
            {
                m_storeView.Initialize();
                (UIManager.Instance.GetUI(UIType.kGame) as UIGame).costView.Display(CostType.kGold, 
                                                                                    CostType.kSoulStone, 
                                                                                    CostType.kCrystal);
            }
            break;
        }

        m_detailView.Display(false);
    }

    public void OnClickAddTreasureInventoryButton()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        CostType costType = CostType.kCrystal;
        // The price comes from global value data and is charged in crystal.
        double cost = LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.treasure_inventory_add_price;

        var popupViewDelegate = new PopupViewDelegate();
        popupViewDelegate.ButtonClicked += index =>
                {
                    // buy button
                    if(index == 1)
                    {
                        // Steps on success: raise the purchased slot count, subtract the price,
                        // log the analytics event, record the spend with a fixed description, then
                        // have the level view update its slots.
                        bool costEnough = UserManager.Instance.IsEnoughCost(costType, cost);
                        if (true == costEnough)
                        {
                            ClientSaveData.AddTreasureInventorySlotPurchasedCount();

                            UserManager.Instance.AddCost(costType, -cost);

                            DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(costType),
                                AnalyticsAction.Purchase_InventorySlot_Treasure, string.Empty, cost);

                            // The spend record carries the negative amount, the same value passed
                            // to AddCost.
                            ConsumeCostData consumeCostData = default(ConsumeCostData);
                            consumeCostData.type = costType;
                            consumeCostData.cost = -cost;
                            consumeCostData.description = "유물인벤토리 구매";
                            consumeCostData.option = string.Empty;
                            UserManager.Instance.ChangeCost(consumeCostData);

                            m_levelView.UpdateInventorySlots();
                        }
                        else
                        {
                            // Short on crystal opens the dedicated not-enough-crystal popup; other
                            // currencies fall back to a tooltip message.
                            if (costType == CostType.kCrystal)
                            {
                                UIManager.Instance.PopupController.DisplayNotEnoughCrystalPopup();
                            }
                            else
                            {
                                TooltipTextComponent.PlayCostNotEnoughMessage(costType);
                            }
                        }
                    }
                };

        // The gold slot gets 0 and false while the crystal slot gets the real price and true; the
        // delegate above reacts only to button index 1.
        UIManager.Instance.PopupController.DisplaySellPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_title_addtreasureslot"),
                                                            LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_treasure_slotcount"),
                                                            false,
                                                            CostType.kGold, 0d,
                                                            true,
                                                            costType, cost,
                                                            popupViewDelegate,
                                                            false);
    }

    #endregion //[private-function]
}
