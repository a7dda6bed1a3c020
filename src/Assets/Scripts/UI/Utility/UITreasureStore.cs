/*
 * Builds and runs a randomly stocked treasure shop shown in a looping vertical scroll list.
 * Initialize loads the saved shop state, or rolls a new one when none is stored or its expiry has
 * passed, then sizes the list to products plus summon entries. updateCell fills each row and hands
 * it the selectedProduct or selectedSummon handler. Update counts down to the shared expiry and
 * rerolls the shop when it passes, and the paid refresh button rerolls on demand.
 * m_treasureStoreInfo is the one state all these paths read and replace, and each path that
 * changes it writes it back through ClientSaveData.
 */
using System.Collections.Generic;
using UnityEngine;
using PelbeLor.Library;
using DSClientData;

public class UITreasureStore : MonoBehaviour
{
    #region SerializeField
    [SerializeField]
    private UnityEngine.UI.LoopVerticalScrollRect m_scrollRect;

    /// <summary>
    /// Shown in place of the scroll list when the shop has no rows; Initialize and
    /// RefreshScrollView always set the two to opposite states.
    /// </summary>
    [SerializeField]
    private GameObject m_objectEmptyView;

    /// <summary>
    /// Odd-indexed rows get the second background and even rows the first, so rows alternate: index
    /// 0 first, 1 second, 2 first.
    /// </summary>
    [SerializeField]
    private Sprite m_spriteFirstCellBackground;

    [SerializeField]
    private Sprite m_spriteSecondCellBackground;

    /// <summary>
    /// Receives the countdown to the next automatic reroll from Update every frame.
    /// </summary>
    [SerializeField]
    private UnityEngine.UI.Text m_textRefreshTime;
    #endregion

    #region Private variable
    /// <summary>
    /// Current shop contents: the rolled products, the summon entries with their free-use times,
    /// and the expiry time. It is null until Initialize runs, which is why Update checks it first.
    /// </summary>
    private TreasureStoreInfo m_treasureStoreInfo;
    #endregion

    #region Public method
    /// <summary>
    /// Must run before the list can show anything, because totalCount and updateCell both read
    /// m_treasureStoreInfo, which setTreasureStoreInfo fills.
    /// </summary>
    public void Initialize ()
    {
        // store info데이터 초기화.

        setTreasureStoreInfo();


        // 랜덤 생성된 내용으로 셀 구성 시작.
        m_scrollRect.SetUpdateCellEvent(updateCell);
        m_scrollRect.prefabName = "TreasureStore Cell";
        // Rows are laid out products first, then summon entries, so the total is the sum of both
        // lists; 4 products and 2 summons give 6 rows.
        m_scrollRect.totalCount = m_treasureStoreInfo.products.Count + m_treasureStoreInfo.summonProducts.Count;

        if (m_scrollRect.totalCount > 0)
        {
            m_scrollRect.gameObject.SetActive(true);
            m_objectEmptyView.SetActive(false);
            m_scrollRect.RefillCells();
        }
        else
        {
            m_scrollRect.gameObject.SetActive(false);
            m_objectEmptyView.SetActive(true);
        }
    }

    /// <summary>
    /// Lets the player pay crystals to reroll the shop early, after confirming in a popup.
    /// </summary>
    public void OnClickRefreshStoreButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        // Nothing happens, not even a popup, once the player holds at least as many treasures as
        // the treasure table's treasureCount.
        if (TMonoSingleton<UserManager>.Instance.userTreasure.treasures.Count >= TMonoSingleton<LogicDataManager>.Instance.TreasureDataStorage.treasureCount)
            return;

        // The price comes from global settings, and this refresh is always charged in crystals.
        CostType costType = CostType.kCrystal;
        double cost = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.treasure_buylist_autoreset_price;
        PopupViewDelegate del = new PopupViewDelegate();
        // Runs when the popup closes. Only button index 1 goes ahead; any other index leaves the
        // shop and the balance untouched.
        del.ButtonClicked += (index) =>
        {
            if(index == 1)
            {
                // Affordability is checked at click time, so a balance that changed while the
                // popup was open is respected.
                if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost))
                {
                    // The cost is deducted as a negated amount, logged to analytics, and recorded
                    // as a ConsumeCostData entry with the same negated amount.
                    TMonoSingleton<UserManager>.Instance.AddCost(costType, -cost);
                    DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(costType), AnalyticsAction.Refresh_TreasureStore, string.Empty, cost);

                    ConsumeCostData consumeData = new ConsumeCostData();
                    consumeData.type = costType;
                    consumeData.cost = -cost;
                    consumeData.description = "유물상점 초기화";
                    consumeData.option = string.Empty;
                    TMonoSingleton<UserManager>.Instance.ChangeCost(consumeData);

                    // The current shop is passed in so summon entries keep their free-use times
                    // across the reroll; generateNewStoreInfo also saves the new state.
                    m_treasureStoreInfo = generateNewStoreInfo(m_treasureStoreInfo);

                    m_scrollRect.totalCount = m_treasureStoreInfo.products.Count + m_treasureStoreInfo.summonProducts.Count;
                    // true forces RefillCells, so every row is rebuilt for the new contents rather
                    // than just redrawn.
                    RefreshScrollView(true);
                }
                else
                {
                    // Crystals get a dedicated shortfall popup; every other currency gets a
                    // tooltip message.
                    if (costType == CostType.kCrystal)
                    {
                        TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
                    }
                    else
                    {
                        TooltipTextComponent.PlayCostNotEnoughMessage(costType);
                    }
                }
            }
        };


        // Shows the confirmation popup with the localized title and description and the crystal
        // price; del receives the button the player picks.
        TMonoSingleton<UIManager>.Instance.PopupController.DisplaySellPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_refreshstore"),
            TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_refreshstore"),
                false,
                CostType.kGold,
                0,
                true,
                costType,
                cost,
                del
                );
    }
    #endregion

    #region Private method
    /// <summary>
    /// Decides whether the saved shop can be reused. A missing record, or one whose expiredTime is
    /// already before now, is replaced by a fresh roll; otherwise the saved one is kept.
    /// </summary>
    private void setTreasureStoreInfo()
    {
        // 유효시간에 자동 갱신 구현.
        var nowTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;

        TreasureStoreInfo storedTreasureStoreInfo = ClientSaveData.LoadTreasureStoreInfo();
        if (storedTreasureStoreInfo == null || storedTreasureStoreInfo.expiredTime < nowTime)
        {
            // The stored record, which may be null here, is passed along so summon free-use times
            // survive a reroll on expiry.
            m_treasureStoreInfo = generateNewStoreInfo(storedTreasureStoreInfo);
        }
        else
        {
            m_treasureStoreInfo = storedTreasureStoreInfo;

            // 혹시 모르니 유효한 상품인지 아닌지 체크.
            m_treasureStoreInfo.products.RemoveAll(x =>
            {
                // Each kept product is looked up by its data id and dropped if its product data's
                // end_time has passed, so a sale that ended while the shop sat in storage no
                // longer appears.
                var productData = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict[x.storeProductDataId];
                return productData.end_time < nowTime;
            });
        }
    }

    /// <summary>
    /// Runs every frame: shows the time left until expiredTime and rerolls the shop as soon as that
    /// time reaches zero.
    /// </summary>
    private void Update()
    {
        if (m_treasureStoreInfo != null)
        {
            var timeSpan = m_treasureStoreInfo.expiredTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
            // Only hours, minutes and seconds are shown, each padded to two digits; 1 hour 5
            // minutes 9 seconds left reads as 01:05:09 after the localized label.
            m_textRefreshTime.text = string.Format("{0} {1:00}:{2:00}:{3:00}",
                                                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_desc_autorefreshtime_treasurestore")
                                                    , timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            // At zero the shop is rerolled from the current one, keeping summon timers, saved
            // inside generateNewStoreInfo, and the list is refilled with the new count. The new
            // expiry makes the countdown positive again, so this runs once per period.
            if (timeSpan.TotalSeconds <= 0)
            {
                m_treasureStoreInfo = generateNewStoreInfo(m_treasureStoreInfo);

                m_scrollRect.totalCount = m_treasureStoreInfo.products.Count + m_treasureStoreInfo.summonProducts.Count;
                m_scrollRect.RefillCells();
            }
        }
    }

    /// <summary>
    /// Rolls a new shop: sets the expiry to now plus the configured auto-reset seconds, draws
    /// products from the two rate groups of the shop's store data, rebuilds summon entries from its
    /// gacha group, then saves and returns the result. beforeStoreInfo may be null.
    /// </summary>
    private TreasureStoreInfo generateNewStoreInfo(TreasureStoreInfo beforeStoreInfo)
    {
        var generatedStoreInfo = new TreasureStoreInfo();
        generatedStoreInfo.expiredTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime.AddSeconds(TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.treasure_buylist_autoreset_time);

        // store data에서 유물 상점 찾기.
        var storeData = TMonoSingleton<LogicDataManager>.Instance.StoreDataStorage.StoreDataDict[6];
        // Each catalogue product belongs to one rate group, and only products in one of these two
        // groups can be offered.
        var rateGroup_1 = storeData.product_rate_group_1;
        var rateGroup_2 = storeData.product_rate_group_2;

        // Each entry pairs a product data id with its rate weight, for
        // RandomUtility.GenerateProbResult.
        var probList_group1 = new List<Tuple<int, int>>();
        var probList_group2 = new List<Tuple<int, int>>();

        // 재귀 생성 방지.
        var storeInfo_Treasures = TMonoSingleton<UserManager>.Instance.userTreasure.GetUserTreasureIds();

        // product rate 그룹에 맞춰서 product 확률 테이블 구성. (이 때 상품의 오픈 상태를 체크해서 그 값이 '1'이 고 유물 상점에 이미 포함되어있지 않은 경우에만. 더해줌).
        foreach (var pair in TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict)
        {
            // Only products with open == 1 are candidates, and any whose type_id is among the
            // player's treasure ids is skipped, so a treasure the player already has is not
            // offered again.
            if (pair.Value.open == 1)
            {
                // 상점에 이미 유물 존재하면 재생에서 제외.
                var contains = storeInfo_Treasures.Contains(pair.Value.type_id);
                if (contains == true)
                    continue;

                // A product whose rate_group matches neither group is ignored; if both groups hold
                // the same value, group 1 takes the product.
                if (pair.Value.rate_group == rateGroup_1)
                {
                    probList_group1.Add(new Tuple<int, int>(pair.Key, pair.Value.rate));
                }
                else if (pair.Value.rate_group == rateGroup_2)
                {
                    probList_group2.Add(new Tuple<int, int>(pair.Key, pair.Value.rate));
                }
            }
        }

        // product_count_1 and product_count_2 set how many ids are drawn from each list. Group 1
        // results are added first and group 2 after, which fixes their row order.
        var productIds = RandomUtility.GenerateProbResult(probList_group1, storeData.product_count_1);
        var productIds_Second = RandomUtility.GenerateProbResult(probList_group2, storeData.product_count_2);

        for (int i = 0; i < productIds.Count; ++i)
        {
            var productInfo = new StoreProductInfo();
            productInfo.storeProductDataId = productIds[i];
            productInfo.soldCount = 0;

            generatedStoreInfo.products.Add(productInfo);
        }

        for (int i = 0; i < productIds_Second.Count; ++i)
        {
            var productInfo = new StoreProductInfo();
            productInfo.storeProductDataId = productIds_Second[i];
            productInfo.soldCount = 0;

            generatedStoreInfo.products.Add(productInfo);
        }

        // Summon data 테이블도 동일.
        if (storeData.gacha_group != 0)
        {
            // Each summon in the store's gacha group gets one entry. Its enableGachaTime starts at
            // the current time, so its free use is available at once.
            var summonData = TMonoSingleton<LogicDataManager>.Instance.StoreSummonDataStorage.StoreSummonGroupDataDict[storeData.gacha_group];
            for (int i = 0; i < summonData.Count; ++i)
            {
                var summonInfo = new StoreSummonInfo();
                summonInfo.storeSummonDataId = summonData[i].id;
                summonInfo.enableGachaTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;

                // 갱신된 상점일 경우. free tiem 시간 유지.
                if (beforeStoreInfo != null)
                {
                    // When the previous shop had the same summon id, its enableGachaTime is copied
                    // over, so a reroll does not reset a running free-summon cooldown.
                    var storedEnableTimeSummonInfo = beforeStoreInfo.summonProducts.Find(x => x.storeSummonDataId == summonData[i].id);
                    if (storedEnableTimeSummonInfo != null)
                        summonInfo.enableGachaTime = storedEnableTimeSummonInfo.enableGachaTime;
                }

                generatedStoreInfo.summonProducts.Add(summonInfo);
            }
        }


        // Saving here means every caller persists the new roll without doing it itself.
        ClientSaveData.SaveTreasureStoreInfo(generatedStoreInfo);

        return generatedStoreInfo;
    }

    /// <summary>
    /// Resizes the list to the current contents and switches between the list and the empty view.
    /// isRefill true rebuilds all cells through RefillCells; the default false uses RefreshCells,
    /// which is the form used after a purchase or a summon.
    /// </summary>
    public void RefreshScrollView(bool isRefill = false)
    {
        m_scrollRect.totalCount = m_treasureStoreInfo.products.Count + m_treasureStoreInfo.summonProducts.Count;
        if (m_scrollRect.totalCount > 0)
        {
            m_scrollRect.gameObject.SetActive(true);
            m_objectEmptyView.SetActive(false);
            if (isRefill)
            {
                m_scrollRect.RefillCells();
            }
            else
            {
                m_scrollRect.RefreshCells();
            }
        }
        else
        {
            m_scrollRect.gameObject.SetActive(false);
            m_objectEmptyView.SetActive(true);
        }
    }

    /// <summary>
    /// Called by the scroll list for each row it fills. Indexes below products.Count map to
    /// products and the rest map to summonProducts offset by products.Count; with 3 products, index
    /// 4 shows summonProducts[1].
    /// </summary>
    private void updateCell(GameObject cellObject, int index)
    {
        var cell = cellObject.GetComponent<UITreasureStoreCell>();

        // product 파트.
        var isProductPart = index < m_treasureStoreInfo.products.Count;
        if (isProductPart)
        {
            // The handler is set again on each call because the same cell object can show a
            // product on one call and a summon on another.
            cell.SetSelectedEvent(selectedProduct);
            cell.SetProduct(m_treasureStoreInfo.products[index].storeProductDataId, index % 2 != 0 ? m_spriteSecondCellBackground : m_spriteFirstCellBackground);
        }
        // 소환 파트. 
        else
        {
            cell.SetSelectedEvent(selectedSummon);
            // products.Count부터 인덱스를 넘겨야함. StoreSummonData
            var summonData = m_treasureStoreInfo.summonProducts[index - m_treasureStoreInfo.products.Count];
            cell.SetSummon(summonData.storeSummonDataId, summonData, index % 2 != 0 ? m_spriteSecondCellBackground : m_spriteFirstCellBackground);
        }
    }

    /// <summary>
    /// Handles a tap on a product row. It refuses with an alert when stock is used up, the treasure
    /// inventory is full, or the treasure is already owned. Otherwise it prices the product and
    /// buys it directly, or after a confirmation when the price is in crystals.
    /// </summary>
    private void selectedProduct(int productId)
    {
        var productData = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict[productId];

        var productInfo = m_treasureStoreInfo.products.Find(x => x.storeProductDataId == productId);
        // A stock limit applies only when stock_type is 0 and stock is non-zero; with stock 1, a
        // tap after one sale (soldCount 1) is refused.
        if (productData.stock_type == 0 && productData.stock != 0 && productData.stock <= productInfo.soldCount)
        {
            // 불가 팝업.
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_cannotpurchasemore"));
            return;
        }

        // 유물 open data
        if (TMonoSingleton<UserManager>.Instance.userTreasure.treasures.Count >= TMonoSingleton<UserManager>.Instance.TreasureInventorySlotCount)
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_notenoughtreasureslot"));
            return;
        }

        // 유물.
        var containsTreasure = TMonoSingleton<UserManager>.Instance.userTreasure.ContainTreasureId(productData.type_id);
        if (containsTreasure == true)
        {
            // 불가 팝업.
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_gettreasure_fail1"));
            return;
        }

        CostType costType = (CostType)productData.cost_type;
        // The listed price is cut by a percentage and then by a flat amount from player bonuses;
        // cost_value 100 with rate 10 and flat 5 gives 100 - 10 - 5 = 85. The cell uses the same
        // formula for the price it shows.
        double cost = productData.cost_value - productData.cost_value * TMonoSingleton<UserManager>.Instance.userPlayer.adjustPurchaseTreasureConsumptionRateValue * 0.01 - TMonoSingleton<UserManager>.Instance.userPlayer.adjustPurchaseTreasureConsumptionValue;

        // 크리스탈일 경우 구매 확인 팝업.
        if (costType == CostType.kCrystal)
        {
            // A crystal purchase goes ahead only when the player confirms with button index 1.
            PopupViewDelegate del = new PopupViewDelegate();
            del.ButtonClicked += (index) =>
            {
                if (index == 1)
                {
                    purchaseProduct(costType, cost, productData, productInfo);
                }
            };

            TMonoSingleton<UIManager>.Instance.PopupController.DisplaySellPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_gem_use"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_crystal_producttreasure"),
                false,
                CostType.kGold,
                0,
                true,
                costType,
                cost,
                del
            );
        }
        else
        {
            purchaseProduct(costType, cost, productData, productInfo);
        }
    }

    /// <summary>
    /// Completes a purchase if the player can afford it: grants a treasure, deducts and records the
    /// cost, counts the daily mission, updates the product's sale count, saves the shop and redraws
    /// the list.
    /// </summary>
    private void purchaseProduct(CostType costType, double cost, StoreProductData productData, StoreProductInfo productInfo)
    {
        if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost))
        {
            // 구매시 차감.
            var treasureData = TMonoSingleton<LogicDataManager>.Instance.TreasureDataStorage.TreasureDataDict[productData.type_id];

            // The new treasure starts at passive level 1, which matches the level 1 passive values
            // the cell displays.
            var treasureInfo = new DSClientData.TreasureInfo();
            treasureInfo.dataId = productData.type_id;
            treasureInfo.passiveLevel = 1;

            var treasure = new Treasure(treasureInfo);
            // The treasure is added with checkCollection: true and then saved on its own.
            TMonoSingleton<UserManager>.Instance.userTreasure.AddTreasure(treasure, checkCollection: true);
            treasure.SaveTreasureData();

            TMonoSingleton<UserManager>.Instance.AddCost(costType, -cost);
            DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(costType), AnalyticsAction.Purchase_Treasure, (productData == null) ? string.Empty : productData.type_id.ToString(), cost);

            ConsumeCostData consumeData = new ConsumeCostData();
            consumeData.type = costType;
            consumeData.cost = -cost;
            consumeData.description = "유물 구매";
            consumeData.option = (productInfo == null) ? string.Empty : productInfo.storeProductDataId.ToString();
            TMonoSingleton<UserManager>.Instance.ChangeCost(consumeData);

            TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kPurchaseTreasure, 1);
            // The product leaves the shop once soldCount reaches its count; with count 1, the
            // first purchase removes it.
            productInfo.soldCount += 1;
            productInfo.lastPurchaseTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
            if (productData.count <= productInfo.soldCount)
                m_treasureStoreInfo.products.Remove(productInfo);

            // Saved after the count update and removal, so a restart shows the same remaining
            // stock.
            ClientSaveData.SaveTreasureStoreInfo(m_treasureStoreInfo);

            // 튜토리얼 오픈 조건 체크.
            TMonoSingleton<TutorialManager>.Instance.CheckTutorialOpenCount(TutorialManager.TutorialOpenCondition.kPurchaseFirstTreasure, 1);

            // The row count is recomputed inside RefreshScrollView, so a removed product shortens
            // the list.
            RefreshScrollView();
        }
        else
        {
            if (costType == CostType.kCrystal)
            {
                TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
            }
            else
            {
                TooltipTextComponent.PlayCostNotEnoughMessage(costType);
            }
        }
    }

    /// <summary>
    /// Handles a tap on a summon row and also serves as the retry callback of the result popup. A
    /// free summon is blocked until enableGachaTime passes and then starts its cooldown again; a
    /// paid summon is charged first.
    /// </summary>
    private void selectedSummon(int summonId)
    {
        var summonDatas = TMonoSingleton<LogicDataManager>.Instance.StoreSummonDataStorage.StoreSummonDataDict;
        var summonData = summonDatas[summonId];

        var summonInfo = m_treasureStoreInfo.summonProducts.Find(x => x.storeSummonDataId == summonId);

        var now = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
        // A free summon whose enableGachaTime is still in the future is refused with a cooldown
        // alert.
        if (summonData.free_able == 1 && summonInfo.enableGachaTime > now)
        {
            // 불가 팝업.
             TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_petgachacooltime"));

            return;
        }

        CostType costType = (CostType)summonData.cost_type;
        double cost = summonData.cost_value;

        // 무료 소환.
        if (summonData.free_able == 1)
        {
            // 해당 PetInfo 1intance생성.
            var petList = summonPets(summonData, summonInfo);

            // The next free use is set to now plus free_cooltime seconds, and this is the value
            // the cell counts down to.
            summonInfo.enableGachaTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime.AddSeconds(summonData.free_cooltime);

            // 결과 팝업 출력, 결과 팝업에서 다시 한번 소환, 닫기 버튼 인식할 수 있도록 재함수.
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayGachaResultPopup(petList, summonId, selectedSummon);

            // Pets are added to the player after the result popup is shown, passing true to
            // AddPet.
            for(int i = 0; i < petList.Count; ++i)
            {
                TMonoSingleton<UserManager>.Instance.userPet.AddPet(petList[i], true);
            }
        }
        else
        {
            if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost))
            {
                // 해당 PetInfo 1intance생성.
                var petList = summonPets(summonData, summonInfo);

                // A paid summon rolls the pets first, then deducts, logs and records the cost the
                // same way a purchase does.
                TMonoSingleton<UserManager>.Instance.AddCost(costType, -cost);
                DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(costType), AnalyticsAction.Summon_Treasure, summonId.ToString(), cost);

                ConsumeCostData consumeData = new ConsumeCostData();
                consumeData.type = costType;
                consumeData.cost = -cost;
                consumeData.description = "유물 소환";
                consumeData.option = (summonInfo == null) ? string.Empty : summonInfo.storeSummonDataId.ToString();
                TMonoSingleton<UserManager>.Instance.ChangeCost(consumeData);

                // 결과 팝업 출력, 결과 팝업에서 다시 한번 소환, 닫기 버튼 인식할 수 있도록 재함수.
                TMonoSingleton<UIManager>.Instance.PopupController.DisplayGachaResultPopup(petList, summonId, selectedSummon);

                for (int i = 0; i < petList.Count; ++i)
                {
                    TMonoSingleton<UserManager>.Instance.userPet.AddPet(petList[i], true);
                }
            }
            else
            {
                if (costType == CostType.kCrystal)
                {
                    TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
                }
                else
                {
                    TooltipTextComponent.PlayCostNotEnoughMessage(costType);
                }
            }
        }

        // Saved and redrawn on every path, including the ones refused for cost, so a newly started
        // free cooldown is stored and the cell shows its new timer.
        ClientSaveData.SaveTreasureStoreInfo(m_treasureStoreInfo);

        // 다시 옵션 내용도 그냥 갱신.
        RefreshScrollView();
    }

    /// <summary>
    /// Builds data.count pets: data.bonus_count from the bonus random table and the rest from the
    /// main table. With count 11 and bonus_count 1, that is one bonus pet followed by ten regular
    /// ones.
    /// </summary>
    private List<Pet> summonPets(StoreSummonData data , StoreSummonInfo info)
    {
        List<Pet> petList = new List<Pet>();

        // 추가 생성개수가 존재. 그럼 그거를 Add하고. 나머지는 그냥 생성.
        if (data.bonus_count > 0)
        {
            // Each draw picks a random-table result, and its option is used as the pet data id.
            var bonusRandomTableData = TMonoSingleton<LogicDataManager>.Instance.RandomTableDataStorage.RandomTableDataDict[data.bonus_product];
            for (int i = 0; i < data.bonus_count; ++i)
            {
                var randomData = RandomUtility.GenerateProbResult(bonusRandomTableData.probList);
                var petData = TMonoSingleton<LogicDataManager>.Instance.PetDataStorage.PetDataDict[randomData.option];

                var petGrowthInfo = new DSClientData.PetGrowthInfo();
                // Each pet gets a fresh instance id from ClientSaveData and starts at level 1 with
                // its base grade, no awakening and stat level 0.
                petGrowthInfo.instanceId = ClientSaveData.GetNextPetInstanceId();
                petGrowthInfo.dataId = randomData.option;
                petGrowthInfo.grade = petData.base_grade;
                petGrowthInfo.petLevel = 1;
                petGrowthInfo.awaken = 0;
                petGrowthInfo.statLevel = 0;
                petGrowthInfo.reviveTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
                var pet = new Pet(petGrowthInfo);

                petList.Add(pet);
            }
        }

        var randomTableData = TMonoSingleton<LogicDataManager>.Instance.RandomTableDataStorage.RandomTableDataDict[data.product];
        for (int i = 0; i < (data.count - data.bonus_count); ++i)
        {
            var randomData = RandomUtility.GenerateProbResult(randomTableData.probList);
            var petData = TMonoSingleton<LogicDataManager>.Instance.PetDataStorage.PetDataDict[randomData.option];

            var petGrowthInfo = new DSClientData.PetGrowthInfo();
            petGrowthInfo.instanceId = ClientSaveData.GetNextPetInstanceId();
            petGrowthInfo.dataId = randomData.option;
            petGrowthInfo.grade = petData.base_grade;
            petGrowthInfo.petLevel = 1;
            petGrowthInfo.awaken = 0;
            petGrowthInfo.statLevel = 0;
            petGrowthInfo.reviveTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
            var pet = new Pet(petGrowthInfo);

            petList.Add(pet);
        }

        return petList;
    }
    #endregion
}
