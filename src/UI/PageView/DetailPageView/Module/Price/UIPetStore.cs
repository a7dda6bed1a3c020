/*
 * Runs a pet shop screen as one scrolling list: summon entries fill the first rows and product
 * entries fill the rows after them, and both come from a single saved store state. Initialize
 * loads that state, or builds a new one when it is missing or expired, then connects updateCell to
 * the looping scroll list. Update counts down to the expiry and regenerates the stock when the
 * countdown reaches zero. Tapping a cell leads to selectedProduct or selectedSummon, which check
 * stock, cooldown and pet slots, ask for confirmation before crystals are spent, charge the cost,
 * add the new pets and save the store state again before refreshing the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using PelbeLor.Library;

public class UIPetStore : MonoBehaviour
{
    /// <summary>
    /// Pooled scroll list. Its totalCount must equal the summon count plus the product count
    /// whenever m_petStoreInfo changes, because updateCell indexes both lists by row.
    /// </summary>
    [SerializeField]
    private LoopVerticalScrollRect m_scrollRect = null;

    /// <summary>
    /// Backgrounds alternate by row index: even rows get the first sprite and odd rows the second,
    /// so row 0 uses the first sprite and row 1 the second.
    /// </summary>
    [SerializeField]
    private Sprite m_spriteFirstCellBackground = null;
    [SerializeField]
    private Sprite m_spriteSecondCellBackground = null;

    /// <summary>
    /// Countdown label that Update rewrites every frame.
    /// </summary>
    [SerializeField]
    private Text m_textRefreshTime = null;

    [SerializeField]
    private UIPetDetailView m_detailView = null;


    /// <summary>
    /// Current store state, shared by every method here. It is null until Initialize runs, which is
    /// why Update checks for null. It is written to client save data after each generation and
    /// after each purchase or summon.
    /// </summary>
    private DSClientData.PetStoreInfo m_petStoreInfo = null;

    /// <summary>
    /// Must be called before the list is shown. setPetStoreInfo fills m_petStoreInfo first because
    /// the cell count below reads both of its lists.
    /// </summary>
    public void Initialize()
    {
        setPetStoreInfo();
        
        // The cell callback is registered before RefillCells so the refill can populate each
        // pooled cell through updateCell.
        m_scrollRect.SetUpdateCellEvent(updateCell);
        m_scrollRect.prefabName = "PetStore Cell";
        m_scrollRect.totalCount = m_petStoreInfo.products.Count + m_petStoreInfo.summonProducts.Count;
        m_scrollRect.RefillCells();
    }

    /// <summary>
    /// Asks for confirmation before a paid reset. The price is a crystal amount taken from global
    /// values, and the charge happens only in the popup's YES handler.
    /// </summary>
    public void OnClickRefreshStoreButton()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        CostType costType = CostType.kCrystal;
        double cost = LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.pet_buylist_autoreset_price;
        PopupViewDelegate popupDelegate = new PopupViewDelegate();
        popupDelegate.ButtonClicked += (int index) =>
        {
            if(index == (int)PopupYesNoView.UserButtonIndex.YES)
            {
                // Affordability is checked inside the callback, at the moment the user confirms,
                // not when the popup opens.
                if(UserManager.Instance.IsEnoughCost(costType, cost))
                {
                    // Deducts the balance locally, logs the spend, and records it through
                    // ChangeCost with a negative amount that matches the deduction.
                    UserManager.Instance.AddCost(costType, -cost);
                    DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(costType), AnalyticsAction.Refresh_PetStore, string.Empty, cost);
                    UserManager.Instance.ChangeCost(new ConsumeCostData()
                    {
                        type = costType,
                        cost = -cost,
                        description = "펫 상점 초기화",
                        option = string.Empty
                    });
                    // Passing the current state lets generateNewStoreInfo carry over each summon
                    // entry's cooldown time, so a paid reset keeps summon cooldowns. The new state
                    // is saved inside that call.
                    m_petStoreInfo = generateNewStoreInfo(m_petStoreInfo);
                    m_scrollRect.totalCount = m_petStoreInfo.products.Count + m_petStoreInfo.summonProducts.Count;
                    m_scrollRect.RefillCells();
                }
                else
                {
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
        string title = LogicDataManager.Instance.StringBagStorage.GetString("popup_title_refreshstore");
        string desc = LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_refreshstore");
        UIManager.Instance.PopupController.DisplaySellPopup(title, desc, false,
                CostType.kGold, 0, true, costType, cost, popupDelegate, false);
    }

    /// <summary>
    /// Chooses between the saved state and a new one. A missing save, or one whose expiredTime is
    /// already behind the current UTC time, is regenerated, and the saved state is passed along so
    /// summon cooldowns carry over. Otherwise the saved state is kept but pruned.
    /// </summary>
    private void setPetStoreInfo()
    {
        var loadStoreInfo = ClientSaveData.LoadPetStoreInfo();
        var utcTime = ClientTimeManager.Instance.UtcTime;

        if (loadStoreInfo == null || loadStoreInfo.expiredTime < utcTime)
        {
            m_petStoreInfo = generateNewStoreInfo(loadStoreInfo);
        }
        else
        {
            m_petStoreInfo = loadStoreInfo;
            // Removes products whose data entry is closed (open == 0) or past end_time. The
            // dictionary lookup expects every saved id to still exist in the data tables.
            m_petStoreInfo.products.RemoveAll(x =>
            {
                var data = LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict[x.storeProductDataId];
                return data.open == 0 || data.end_time < utcTime;
            });
            // Summon entries are removed only when closed; they have no end_time check.
            m_petStoreInfo.summonProducts.RemoveAll(x =>
            {
                var data = LogicDataManager.Instance.StoreSummonDataStorage.StoreSummonDataDict[x.storeSummonDataId];
                return data.open == 0;
            });
        }
    }

    /// <summary>
    /// Runs every frame once the state exists. It rewrites the countdown label and regenerates the
    /// stock when the expiry is reached.
    /// </summary>
    private void Update()
    {
        if (m_petStoreInfo != null)
        {
            var timeSpan = m_petStoreInfo.expiredTime - ClientTimeManager.Instance.UtcTime;
            // Shows the remaining hours, minutes and seconds as two-digit fields after the
            // localized prefix. For example, 3725 seconds left shows 01:02:05.
            m_textRefreshTime.text = string.Format("{0} {1:00}:{2:00}:{3:00}",
                LogicDataManager.Instance.StringBagStorage.GetString("ui_desc_autorefreshtime_petstore"),
                timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            // When the remaining span is zero or negative, a new state is generated with
            // expiredTime set pet_buylist_autoreset_time seconds ahead. The countdown therefore
            // restarts on the next frame.
            if (timeSpan.TotalSeconds <= 0)
            {
                m_petStoreInfo = generateNewStoreInfo(m_petStoreInfo);
                m_scrollRect.totalCount = m_petStoreInfo.products.Count + m_petStoreInfo.summonProducts.Count;
                m_scrollRect.RefillCells();
            }
        }
    }

    /// <summary>
    /// Builds a new state with an expiry time, a weighted random draw of products from two rate
    /// groups, and every open summon entry of the store's gacha group. The result is saved before
    /// it is returned, so callers only need to assign it and resize the list.
    /// </summary>
    private DSClientData.PetStoreInfo generateNewStoreInfo(DSClientData.PetStoreInfo beforeStoreInfo)
    {
        var newStoreInfo = new DSClientData.PetStoreInfo();
        newStoreInfo.expiredTime = ClientTimeManager.Instance.UtcTime.AddSeconds(
            LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.pet_buylist_autoreset_time);
            
        // This store row supplies the two rate groups, how many products to draw from each group,
        // and the gacha group.
        var petStoreData = LogicDataManager.Instance.StoreDataStorage.StoreDataDict[5];
        var rateGroup1 = petStoreData.product_rate_group_1;
        var rateGroup2 = petStoreData.product_rate_group_2;
        
        var group1List = new List<Tuple<int, int>>();
        var group2List = new List<Tuple<int, int>>();
        // Only open products (open == 1) take part. Each one becomes a (data id, rate) pair in the
        // list for its rate group; products in neither group are skipped.
        foreach (var data in LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict)
        {
            if (data.Value.open != 1) continue;

            if (data.Value.rate_group == rateGroup1)
            {
                group1List.Add(new Tuple<int, int>(data.Key, data.Value.rate));
            }
            else if (data.Value.rate_group == rateGroup2)
            {
                group2List.Add(new Tuple<int, int>(data.Key, data.Value.rate));
            }
        }

        // Each weighted list is asked for its own product count, and the returned values are used
        // as product data ids. Group 1 results go into products first, then group 2 results.
        var resultGroup1 = RandomUtility.GenerateProbResult(group1List, petStoreData.product_count_1);
        var resultGroup2 = RandomUtility.GenerateProbResult(group2List, petStoreData.product_count_2);

        for (int index = 0; index < resultGroup1.Count; ++index)
        {
            var newInfo = new DSClientData.StoreProductInfo();
            newInfo.storeProductDataId = resultGroup1[index];
            // Each product starts with nothing sold. Later, selectedProduct compares soldCount
            // against stock, and purchaseProduct compares it against count.
            newInfo.soldCount = 0;
            newStoreInfo.products.Add(newInfo);
        }

        for (int index = 0; index < resultGroup2.Count; ++index)
        {
            var newInfo = new DSClientData.StoreProductInfo();
            newInfo.storeProductDataId = resultGroup2[index];
            newInfo.soldCount = 0;
            newStoreInfo.products.Add(newInfo);
        }

        // A gacha_group of 0 produces no summon entries.
        if (petStoreData.gacha_group != 0)
        {
            var summonDataList = LogicDataManager.Instance.StoreSummonDataStorage.StoreSummonGroupDataDict[petStoreData.gacha_group];
            for (int index = 0; index < summonDataList.Count; ++index)
            {
                if (summonDataList[index].open == 1)
                {
                    var newInfo = new DSClientData.StoreSummonInfo();
                    newInfo.storeSummonDataId = summonDataList[index].id;
                    // A new summon entry is usable at once, because its enableGachaTime is set to
                    // now.
                    newInfo.enableGachaTime = ClientTimeManager.Instance.UtcTime;

                    // When a previous state exists, an entry with the same summon id keeps its
                    // earlier enableGachaTime. For example, a free summon that is still cooling
                    // down stays on cooldown after the reset.
                    if (beforeStoreInfo != null)
                    {
                        var beforeInfo = beforeStoreInfo.summonProducts.Find(x => x.storeSummonDataId == summonDataList[index].id);
                        if (beforeInfo != null)
                        {
                            newInfo.enableGachaTime = beforeInfo.enableGachaTime;
                        }
                    }

                    newStoreInfo.summonProducts.Add(newInfo);
                }
            }
        }

        ClientSaveData.SavePetStoreInfo(newStoreInfo);
        return newStoreInfo;
    }

    /// <summary>
    /// Sets totalCount again before redrawing, because a purchase may have removed a sold-out
    /// product from the list.
    /// </summary>
    public void RefreshScrollView()
    {
        m_scrollRect.totalCount = m_petStoreInfo.products.Count + m_petStoreInfo.summonProducts.Count;
        m_scrollRect.RefreshCells();
    }

    /// <summary>
    /// Maps a list row to an entry. Rows below the summon count show summons; later rows show
    /// products, offset by that count. For example, with 2 summons and 6 products, row 1 is summon
    /// 1 and row 5 is product 3.
    /// </summary>
    private void updateCell(GameObject cellObject, int index)
    {
        var cell = cellObject.GetComponent<UIPetStoreCell>();

        var isSummon = index < m_petStoreInfo.summonProducts.Count;
        if (isSummon)
        {
            // The cell reports a tap back through selectedSummon or selectedProduct, and also
            // through cellSelected.
            cell.SetSelectedEvent(selectedSummon, cellSelected);
            var summonInfo = m_petStoreInfo.summonProducts[index];
            cell.SetSummon(summonInfo.storeSummonDataId, summonInfo, index % 2 == 0 ? m_spriteFirstCellBackground : m_spriteSecondCellBackground);
        }
        else
        {
            cell.SetSelectedEvent(selectedProduct, cellSelected);
            cell.SetProduct(m_petStoreInfo.products[index - m_petStoreInfo.summonProducts.Count].storeProductDataId, index % 2 == 0 ? m_spriteFirstCellBackground : m_spriteSecondCellBackground);
        }
    }

    /// <summary>
    /// Handles a product tap. It refuses sold-out stock or a full pet inventory, computes the final
    /// price, and then buys directly or after a crystal confirmation.
    /// </summary>
    private void selectedProduct(int productId)
    {
        var productData = LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict[productId];
        var info = m_petStoreInfo.products.Find(x => x.storeProductDataId == productId);
        // The stock limit applies only when stock_type is 0 and stock is nonzero; a stock of 0
        // sets no limit here. For example, stock 3 with soldCount 3 shows the cannot-purchase-more
        // alert.
        if(productData.stock_type == 0 && productData.stock != 0 && productData.stock <= info.soldCount)
        {
            UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"),
                LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_cannotpurchasemore"));
            return;
        }
        var petData = LogicDataManager.Instance.PetDataStorage.PetDataDict[productData.type_id];
        var costType = (CostType)productData.cost_type;

        // Only pets of type kPet are counted against PetInventorySlotCount, and crystal purchases
        // skip this slot check.
        var myPets = UserManager.Instance.userPet.pets.FindAll(x => x.petType == PetType.kPet);
        if (costType != CostType.kCrystal && myPets.Count >= UserManager.Instance.PetInventorySlotCount)
        {
            UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"),
                LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_notenoughpetslot"));
            return;
        }

        // The player object computes the price from the table's cost_value and the pet's symbol,
        // so the price can differ from the raw table value.
        var cost = UserManager.Instance.userPlayer.CalculatePurchasePetCost((SymbolType)(petData.symbol), productData.cost_value);

        // A crystal price needs YES in the popup before purchaseProduct runs; other currencies buy
        // at once.
        if (costType == CostType.kCrystal)
        {
            PopupViewDelegate popupDelegate = new PopupViewDelegate();
            popupDelegate.ButtonClicked += (int index) =>
            {
                if (index == (int)PopupYesNoView.UserButtonIndex.YES)
                {
                    purchaseProduct(costType, cost, productData, info, petData);
                }
            };
            UIManager.Instance.PopupController.DisplaySellPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_title_gem_use"),
                LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_crystal_productpet"), false,
                CostType.kGold, 0, true, costType, cost, popupDelegate, false);
        }
        else
        {
            purchaseProduct(costType, cost, productData, info, petData);
        }
        
    }

    /// <summary>
    /// Completes the purchase once affordability is confirmed. It creates a level-1 pet at base
    /// grade with a new instance id, adds the pet, charges and logs the cost, advances daily
    /// missions, then updates and saves the product entry.
    /// </summary>
    private void purchaseProduct(CostType costType, double cost, StoreProductData data, DSClientData.StoreProductInfo info, PetData petData)
    {
        if (UserManager.Instance.IsEnoughCost(costType, cost))
        {
            var newPetInfo = new DSClientData.PetGrowthInfo();
            newPetInfo.instanceId = ClientSaveData.GetNextPetInstanceId();
            newPetInfo.dataId = data.type_id;
            newPetInfo.grade = petData.base_grade;
            newPetInfo.petLevel = 1;
            newPetInfo.awaken = 0;
            newPetInfo.statLevel = 0;
            newPetInfo.reviveTime = ClientTimeManager.Instance.UtcTime;

            var newPet = new Pet(newPetInfo);

            UserManager.Instance.userPet.AddPet(newPet, true);
            UserManager.Instance.AddCost(costType, -cost);
            DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(costType), AnalyticsAction.Purchase_Pet, (data == null ? string.Empty : data.type_id.ToString()), cost);
            UserManager.Instance.ChangeCost(new ConsumeCostData()
            {
                type = costType,
                cost = -cost,
                description = "펫 구매",
                option = (info == null ? string.Empty : info.storeProductDataId.ToString())
            });

            DailyMissionManager.Instance.AddMissionCount(MissionGoalType.kAddPetCount, 1);
            DailyMissionManager.Instance.AddMissionCount(MissionGoalType.kPurchasePet, 1);

            // soldCount and lastPurchaseTime live on the entry inside m_petStoreInfo, so the save
            // below persists them.
            info.soldCount++;

            info.lastPurchaseTime = ClientTimeManager.Instance.UtcTime;

            // When soldCount reaches the table count, the entry leaves the list. For example,
            // count 1 removes the entry after the first purchase, and RefreshScrollView then
            // shrinks the list by one row.
            if (data.count <= info.soldCount)
            {
                m_petStoreInfo.products.Remove(info);
            }

            ClientSaveData.SavePetStoreInfo(m_petStoreInfo);
            TutorialManager.Instance.CheckTutorialOpenCount(TutorialManager.TutorialOpenCondition.kPurchaseFirstPet, 1);
            RefreshScrollView();
        }
        else
        {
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

    /// <summary>
    /// Handles a summon tap along three paths: free after watching an ad, free without an ad, and
    /// paid. A free entry (free_able == 1) is blocked while its enableGachaTime is still in the
    /// future.
    /// </summary>
    private void selectedSummon(int summonId)
    {
        var data = LogicDataManager.Instance.StoreSummonDataStorage.StoreSummonDataDict[summonId];
        var info = m_petStoreInfo.summonProducts.Find(x => x.storeSummonDataId == summonId);
        if (data.free_able == 1 && info.enableGachaTime > ClientTimeManager.Instance.UtcTime)
        {
            UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"),
                LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_petgachacooltime"));
            return;
        }

        var costType = (CostType)(data.cost_type);
        var cost = data.cost_value;

        var myPets = UserManager.Instance.userPet.pets.FindAll(x => x.petType == PetType.kPet);
        if (costType != CostType.kCrystal && myPets.Count >= UserManager.Instance.PetInventorySlotCount)
        {
            UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"),
                LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_notenoughpetslot"));
            return;
        }

        if (data.free_able == 1)//무료 소환일때
        {
            // For an ad-based free summon, the loading indicator stays up until the reward video
            // callback runs. Nothing is granted unless the callback reports success, and even then
            // the summon happens only when the user closes the alert that follows.
            if (data.cost_type == (int)CostType.kAD)
            {
                UIIndicator.Display(true);
                ADManager.Instance.ShowRewardVideo((s, useADSkipTicket) =>
                {
                    UIIndicator.Display(false);
                    if (s)
                    {
                        PopupViewDelegate popupDelegate = new PopupViewDelegate();
                        popupDelegate.ButtonClicked += (buttonIndex) =>
                        {
                            // The cooldown restarts at now plus free_cooltime seconds before pets
                            // are rolled, and the state is saved after the pets are added.
                            info.enableGachaTime = ClientTimeManager.Instance.UtcTime.AddSeconds(data.free_cooltime);
                            var soulmoves = summonPets(data, info);
                            UIManager.Instance.PopupController.DisplayGachaResultPopup(soulmoves,
                                summonId, selectedSummon, null);

                            for (int i = 0; i < soulmoves.Count; ++i)
                            {
                                UserManager.Instance.userPet.AddPet(soulmoves[i], true);
                            }

                            ClientSaveData.SavePetStoreInfo(m_petStoreInfo);
                            DailyMissionManager.Instance.AddMissionCount(MissionGoalType.kAddPetCount, soulmoves.Count);
                        };
                        string title = LogicDataManager.Instance.StringBagStorage.GetString("popup_title_ads_reward");
                        string desc = useADSkipTicket ? LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_petgacha_ticket")
                                        : LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_ads_reward");
                        UIManager.Instance.PopupController.DisplayAlertPopup(title, desc, popupDelegate);
                    }
                }, "펫소환 광고");
            }
            else
            {
                // A free summon without an ad runs at once, with the same cooldown restart and
                // save.
                info.enableGachaTime = ClientTimeManager.Instance.UtcTime.AddSeconds(data.free_cooltime);
                var soulmoves = summonPets(data, info);
                UIManager.Instance.PopupController.DisplayGachaResultPopup(soulmoves,
                    summonId, selectedSummon, null);

                for (int i = 0; i < soulmoves.Count; ++i)
                {
                    UserManager.Instance.userPet.AddPet(soulmoves[i], true);
                }

                ClientSaveData.SavePetStoreInfo(m_petStoreInfo);
            }
        }
        else
        {
            // A paid summon checks the balance before any popup appears; a crystal summon also
            // needs YES before purchaseSummon runs.
            if (UserManager.Instance.IsEnoughCost(costType, cost))
            {
                if (costType == CostType.kCrystal)
                {
                    PopupViewDelegate popupDelegate = new PopupViewDelegate();
                    popupDelegate.ButtonClicked += (int index) =>
                    {
                        if (index == (int)PopupYesNoView.UserButtonIndex.YES)
                        {
                            purchaseSummon(costType, cost, summonId, data, info);
                            // Saving here keeps the stored state in step with each paid summon.
                            ClientSaveData.SavePetStoreInfo(m_petStoreInfo);
                        }
                    };
                    UIManager.Instance.PopupController.DisplaySellPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_title_gem_use"),
                        LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_crystal_summonpet"), false,
                        CostType.kGold, 0, true, costType, cost, popupDelegate, false);
                }
                else
                {
                    purchaseSummon(costType, cost, summonId, data, info);
                    ClientSaveData.SavePetStoreInfo(m_petStoreInfo);
                }
            }
            else
            {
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

        // Runs on every path that gets this far, even before a confirmation popup has been
        // answered. The popup callbacks above do not refresh the list themselves.
        RefreshScrollView();
    }

    /// <summary>
    /// Rolls the pets before charging. It then charges and records the cost, shows the result popup
    /// with selectedSummon passed to it, adds the pets, and counts them toward the daily mission.
    /// </summary>
    private void purchaseSummon(CostType costType, double cost, int summonId, StoreSummonData data, DSClientData.StoreSummonInfo info)
    {
        var soulmoves = summonPets(data, info);
        
        UserManager.Instance.AddCost(costType, -cost);
        DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(costType), AnalyticsAction.Summon_Pet, summonId.ToString(), cost);
        UserManager.Instance.ChangeCost(new ConsumeCostData()
        {
            type = costType,
            cost = -cost,
            description = "펫상점 소환",
            option = (info == null ? string.Empty : info.storeSummonDataId.ToString())
        });

        UIManager.Instance.PopupController.DisplayGachaResultPopup(soulmoves,
            summonId, selectedSummon, null);

        for (int i = 0; i < soulmoves.Count; ++i)
        {
            UserManager.Instance.userPet.AddPet(soulmoves[i], true);
        }

        DailyMissionManager.Instance.AddMissionCount(MissionGoalType.kAddPetCount, soulmoves.Count);
    }

    /// <summary>
    /// Produces data.count pets: first bonus_count pets from the bonus table within the bonus grade
    /// range, then the rest from the main table. For example, count 10 with bonus_count 1 gives one
    /// bonus pet followed by nine regular ones.
    /// </summary>
    private List<Pet> summonPets(StoreSummonData data, DSClientData.StoreSummonInfo info)
    {
        var resultSoulmoves = new List<Pet>();

        if (data.bonus_count > 0)
        {
            var bonusRandomTable = LogicDataManager.Instance.RandomTableDataStorage.RandomTableDataDict[data.bonus_product];

            for (int i = 0; i < data.bonus_count; ++i)
            {
                // The upper bound is max + 1 because UnityEngine.Random.Range with int arguments
                // excludes its upper bound; adding 1 lets the max grade be drawn.
                var grade = UnityEngine.Random.Range(data.bonus_gacha_min_grade, data.bonus_gacha_max_grade + 1);

                var result = RandomUtility.GenerateProbResult(bonusRandomTable.probList);
                // The option field of the weighted draw is used as the pet data id.
                var resultPet = LogicDataManager.Instance.PetDataStorage.PetDataDict[result.option];

                var newPetInfo = new DSClientData.PetGrowthInfo();
                newPetInfo.instanceId = ClientSaveData.GetNextPetInstanceId();
                newPetInfo.dataId = result.option;
                // A drawn grade of 0 or less falls back to the pet's base_grade, so a grade range
                // of 0 to 0 always yields the base grade.
                newPetInfo.grade = grade <= 0 ? resultPet.base_grade : grade;
                newPetInfo.petLevel = 1;
                newPetInfo.awaken = 0;
                newPetInfo.statLevel = 0;
                newPetInfo.reviveTime = ClientTimeManager.Instance.UtcTime;

                var newPet = new Pet(newPetInfo);

                resultSoulmoves.Add(newPet);
            }
        }

        var randomTable = LogicDataManager.Instance.RandomTableDataStorage.RandomTableDataDict[data.product];

        for (int i = 0; i < data.count - data.bonus_count; ++i)
        {
            // Same grade rule as the bonus loop, using the regular grade range and the main random
            // table.
            var grade = UnityEngine.Random.Range(data.gacha_min_grade, data.gacha_max_grade + 1);

            var result = RandomUtility.GenerateProbResult(randomTable.probList);
            var resultPet = LogicDataManager.Instance.PetDataStorage.PetDataDict[result.option];

            var newPetInfo = new DSClientData.PetGrowthInfo();
            newPetInfo.instanceId = ClientSaveData.GetNextPetInstanceId();
            newPetInfo.dataId = result.option;
            newPetInfo.grade = grade <= 0 ? resultPet.base_grade : grade;
            newPetInfo.petLevel = 1;
            newPetInfo.awaken = 0;
            newPetInfo.statLevel = 0;
            newPetInfo.reviveTime = ClientTimeManager.Instance.UtcTime;

            var newPet = new Pet(newPetInfo);

            resultSoulmoves.Add(newPet);
        }

        return resultSoulmoves;
    }

    /// <summary>
    /// Opens the pet detail popup at base grade, for product cells only; summon selections do
    /// nothing here.
    /// </summary>
    private void cellSelected(int id, bool isProduct)
    {
        if (isProduct)
        {
            var data = LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict[id];
            var status = LogicDataManager.Instance.PetDataStorage.PetDataDict[data.type_id];

            UIManager.Instance.PopupController.DisplayCollectionPetDetailPopup(status, status.base_grade, null);
        }
    }
}
