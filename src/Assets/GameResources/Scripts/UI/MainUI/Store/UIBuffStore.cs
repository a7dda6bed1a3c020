/*
 * Shows a scrolling list of buff products, keeps per-product purchase counts in saved client data,
 * and turns purchases into leveled passives owned by this store. Initialize loads the saved info,
 * reconciles it with the product table through updateStoreInfo and fills the scroll view, whose
 * cells are populated by updateCell from m_storeInfo. A cell's purchase button calls back into
 * selectPurchaseButton, which reconciles the info again, checks stock, asks for confirmation when
 * the cost is crystals, and hands off to purchase. purchase spends the cost, adds or levels the
 * passive, updates and saves the count, then refreshes the cells. AddPassives replays the saved
 * counts as passives and needs Initialize to have run first.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using PelbeLor.Library;

public class UIBuffStore : MonoBehaviour, IPassiveOwner
{
    [SerializeField] private LoopVerticalScrollRect m_scrollRect;
    [SerializeField] private Sprite m_spriteFirstCellBackground;
    [SerializeField] private Sprite m_spriteSecondCellBackground;

    /// <summary>
    /// Shared with every cell: updateCell hands out entries of its products list by index, and
    /// purchase changes and saves those same entry objects. Null until Initialize runs.
    /// </summary>
    private DSClientData.BuffStoreInfo m_storeInfo;

    /// <summary>
    /// Hooks for IPassiveOwner; starting a passive needs no work here.
    /// </summary>
    public void StartPassive(Passive passive) { }

    public PassiveOwnerType GetOwnerType()
    {
        return PassiveOwnerType.kBuffStore;
    }

    /// <summary>
    /// Fixed id, so every passive this store creates reports the same owner id.
    /// </summary>
    public ulong GetOwnerId()
    {
        return 1;
    }

    public bool EnableOwner()
    {
        return true;
    }

    public void Initialize()
    {
        // Reconciliation also saves, so the stored info matches the product table from this point
        // on.
        m_storeInfo = updateStoreInfo(ClientSaveData.LoadBuffStoreInfo());
        m_scrollRect.SetUpdateCellEvent(updateCell);
        m_scrollRect.prefabName = "BuffStore Cell";
        // A count of 0 hides the whole list instead of refilling an empty view.
        m_scrollRect.totalCount = m_storeInfo.products.Count;
        if (m_scrollRect.totalCount > 0)
        {
            m_scrollRect.gameObject.SetActive(true);
            m_scrollRect.RefillCells();
        }
        else
        {
            m_scrollRect.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Brings saved purchase info in line with the product table for storeType and returns the same
    /// object it was given, or a new one for null. Open products missing from the list are appended
    /// with a count of 0. Existing daily or monthly entries whose last purchase predates the
    /// current reset time get their count cleared, so a product bought before today's reset shows 0
    /// again. Entries that can no longer be sold are then dropped, and the result is saved.
    /// </summary>
    private DSClientData.BuffStoreInfo updateStoreInfo(DSClientData.BuffStoreInfo beforeStoreInfo)
    {
        if (beforeStoreInfo == null)
            beforeStoreInfo = new DSClientData.BuffStoreInfo();

        int storeType = 3;
        StoreData storeBaseData = TMonoSingleton<LogicDataManager>.Instance.StoreDataStorage.StoreDataDict[storeType];

        foreach (KeyValuePair<int, StoreProductData> aData in TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict)
        {
            if (aData.Value.store_id == storeType && aData.Value.open == 1)
            {
                var info = beforeStoreInfo.products.Find(x => (x.storeProductDataId == aData.Key));
                if (info == null)
                {
                    info = new DSClientData.StoreProductInfo();
                    info.soldCount = 0;
                    info.storeProductDataId = aData.Key;
                    beforeStoreInfo.products.Add(info);
                }
                else
                {
                    // Only kDaily and kMonthly reset; any other stock type keeps its count across
                    // resets.
                    StockType stockType = (StockType)aData.Value.stock_type;
                    if (stockType == StockType.kDaily)
                    {
                        if (info.lastPurchaseTime < TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime)
                            info.soldCount = 0;
                    }
                    else if (stockType == StockType.kMonthly)
                    {
                        if (info.lastPurchaseTime < TMonoSingleton<ClientTimeManager>.Instance.CurrentMonthResetTime)
                            info.soldCount = 0;
                    }
                }
            }
        }

        DateTime utcNow = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
        // Removed here: products gone from the table, past their end time, moved to another store
        // or closed.
        beforeStoreInfo.products.RemoveAll(x =>
        {
            StoreProductData storeProductData;
            if (!TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict.TryGetValue(x.storeProductDataId, out storeProductData))
                return true;

            // 판매 조건을 만족하지 못했을 경우
            if (storeProductData.end_time < utcNow || storeProductData.store_id != storeType || storeProductData.open == 0)
                return true;

            return false;
        });

        ClientSaveData.SaveBuffStoreInfo(beforeStoreInfo);
        return beforeStoreInfo;
    }

    /// <summary>
    /// Rebuilds the cells from m_storeInfo in place, unlike Initialize, which refills the view and
    /// can hide it.
    /// </summary>
    public void RefreshScrollView()
    {
        m_scrollRect.totalCount = m_storeInfo.products.Count;
        m_scrollRect.RefreshCells();
    }

    private void updateCell(GameObject cellObject, int index)
    {
        UIBuffStoreCell cellUI = cellObject.GetComponent<UIBuffStoreCell>();
        cellUI.SetSelectPurchaseButtonEvent(selectPurchaseButton);
        // Even indexes use the first background and odd ones the second, so rows alternate: 0
        // first, 1 second, 2 first.
        cellUI.SetProductInfo(m_storeInfo.products[index], index % 2 != 0 ? m_spriteSecondCellBackground : m_spriteFirstCellBackground);
    }

    /// <summary>
    /// Runs when a cell's purchase button is clicked. Reconciling first applies any daily or
    /// monthly reset, so a count left over from before the reset does not block the purchase.
    /// </summary>
    private void selectPurchaseButton(DSClientData.StoreProductInfo info, UIBuffStoreCell cell)
    {
        m_storeInfo = updateStoreInfo(m_storeInfo);

        StoreProductData storeProductData = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict[info.storeProductDataId];
        // A stock of 0 means no limit; with stock 5 and 5 already sold, the alert shows and
        // nothing is bought.
        if (storeProductData.stock != 0 && info.soldCount >= storeProductData.stock)
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_cannotpurchasemore"));
            return;
        }

        CostType costType = (CostType)storeProductData.cost_type;
        double cost = storeProductData.cost_value;
        // Crystal costs need confirmation, and only button index 1 of that popup goes on to
        // purchase; other cost types buy at once.
        if (costType == CostType.kCrystal)
        {
            PopupViewDelegate confirmPopupDelegate = new PopupViewDelegate();
            confirmPopupDelegate.ButtonClicked += delegate(int index)
            {
                if (index == 1)
                {
                    purchase(costType, cost, info, storeProductData, cell);
                }
            };
            TMonoSingleton<UIManager>.Instance.PopupController.DisplaySellPopup(
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_gem_use"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_upgradestorebuff"),
                false, CostType.kGold, 0, true, costType, cost, confirmPopupDelegate, false
            );
            return;
        }

        purchase(costType, cost, info, storeProductData, cell);
    }

    /// <summary>
    /// When the user cannot pay, this only shows a shortage message: a dedicated popup for crystals
    /// and a tooltip for other cost types.
    /// </summary>
    private void purchase(CostType costType, double cost, DSClientData.StoreProductInfo info, StoreProductData data, UIBuffStoreCell cell)
    {
        if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost))
        {
            // Fetched before the cost changes; used below to decide between adding a new passive
            // and leveling an existing one with the product's type_id.
            var passives = TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveOwnerType.kBuffStore);
            TMonoSingleton<UserManager>.Instance.AddCost(costType, -(cost));
            DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(costType), AnalyticsAction.Purchase_StoreBuff, data == null ? string.Empty : data.type_id.ToString(), cost);

            // The consume record carries the product id as its option, or an empty string when
            // info is null.
            ConsumeCostData consumeData = new ConsumeCostData()
            {
                type = costType,
                cost = -(cost),
                description = "버프상점 구매",
                option = info == null ? string.Empty : info.storeProductDataId.ToString()
            };
            TMonoSingleton<UserManager>.Instance.ChangeCost(consumeData);

            var passive = passives.Find(x => x.id == data.type_id);
            if (passive == null)
            {
                // A new passive starts at the level already bought plus this purchase; for
                // example, soldCount 2 and count 1 give level 3.
                passive = new Passive(data.type_id, info.soldCount + data.count, this);
                TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.AddPassive(passive);
            }
            else
            {
                TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.LevelUpPassive(passive, data.count);
            }

            // The saved count follows the passive level, and the timestamp drives the next daily
            // or monthly reset check.
            info.soldCount += data.count;
            info.lastPurchaseTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
            ClientSaveData.SaveBuffStoreInfo(m_storeInfo);

            TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.feverSet));
            EffectFunc effect = TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.LvUp_effect);
            // Parenting to the cell's icon at local zero centers the level-up effect on that icon.
            effect.transform.SetParent(cell.m_imageIcon.transform);
            effect.transform.localPosition = Vector3.zero;
            effect.Play();

            RefreshScrollView();
        }
        else if (costType == CostType.kCrystal)
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
        }
        else
        {
            TooltipTextComponent.PlayCostNotEnoughMessage(costType);
        }
    }

    /// <summary>
    /// Registers one passive per saved product at its sold count, including products with a count
    /// of 0. Does nothing while m_storeInfo is null, that is, before Initialize.
    /// </summary>
    public void AddPassives()
    {
        if (m_storeInfo != null)
        {
            for (int i = 0; i < m_storeInfo.products.Count; i++)
            {
                StoreProductData storeProductData = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict[m_storeInfo.products[i].storeProductDataId];
                TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.AddPassive(new Passive(storeProductData.type_id, m_storeInfo.products[i].soldCount, this));
            }
        }
    }
}
