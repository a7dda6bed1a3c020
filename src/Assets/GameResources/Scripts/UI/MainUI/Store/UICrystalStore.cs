/*
 * Lists crystal packs sold through in-app purchases and tracks how often each was bought in saved
 * client data. Initialize and updateStoreInfo work the same way as in the buff store, but for a
 * different storeType. A cell click reaches selectPurchaseButton, which reconciles the info,
 * checks stock and starts an IAP request. On success the rewards are queued as mail in the saved
 * post list rather than granted directly, then the count is saved and the user data is backed up.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using PelbeLor.Library;

public class UICrystalStore : MonoBehaviour
{
    [SerializeField] private LoopVerticalScrollRect m_scrollRect;
    [SerializeField] private Sprite m_spriteFirstCellBackground;
    [SerializeField] private Sprite m_spriteSecondCellBackground;

    /// <summary>
    /// Entries are shared with the cells and updated in place by the purchase callback.
    /// </summary>
    private DSClientData.CrystalStoreInfo m_storeInfo;

    public void Initialize()
    {
        m_storeInfo = updateStoreInfo(ClientSaveData.LoadCrystalStoreInfo());
        m_scrollRect.SetUpdateCellEvent(updateCell);
        m_scrollRect.prefabName = "CrystalStore Cell";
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
    /// Returns the given info, or a new one for null. It first appends newly open products with a
    /// count of 0, clears daily or monthly counts whose last purchase predates the current reset,
    /// and drops entries that can no longer be sold. The result is saved before it is returned.
    /// </summary>
    private DSClientData.CrystalStoreInfo updateStoreInfo(DSClientData.CrystalStoreInfo beforeStoreInfo)
    {
        if (beforeStoreInfo == null)
            beforeStoreInfo = new DSClientData.CrystalStoreInfo();

        int storeType = 4;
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
                    // Other stock types never reset, so their count only grows.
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
        // Dropped here: products missing from the table, past end_time, moved to another store or
        // closed.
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

        ClientSaveData.SaveCrystalStoreInfo(beforeStoreInfo);
        return beforeStoreInfo;
    }

    public void RefreshScrollView()
    {
        m_scrollRect.totalCount = m_storeInfo.products.Count;
        m_scrollRect.RefreshCells();
    }

    private void updateCell(GameObject cellObject, int index)
    {
        UICrystalStoreCell cellUI = cellObject.GetComponent<UICrystalStoreCell>();
        cellUI.SetSelectPurchaseButtonEvent(selectPurchaseButton);
        // Alternates row backgrounds by index parity: even indexes use the first sprite and odd
        // ones the second.
        cellUI.SetProductInfo(m_storeInfo.products[index], index % 2 != 0 ? m_spriteSecondCellBackground : m_spriteFirstCellBackground);
    }

    /// <summary>
    /// Reconciling first means any daily or monthly reset is applied before the stock check.
    /// </summary>
    private void selectPurchaseButton(DSClientData.StoreProductInfo info)
    {
        m_storeInfo = updateStoreInfo(m_storeInfo);

        StoreProductData storeProductData = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict[info.storeProductDataId];
        // A stock of 0 is unlimited; otherwise a pack already sold as many times as its stock is
        // refused with an alert.
        if (storeProductData.stock != 0 && info.soldCount >= storeProductData.stock)
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_cannotpurchasemore"));
            return;
        }

        // For these products cost_value is the key into the IAP table, not a price; the entry's
        // mail id picks the mail template.
        StoreIAPData iapData = TMonoSingleton<LogicDataManager>.Instance.StoreIAPDataStorage.StoreIAPDataDict[storeProductData.cost_value];

        // The indicator is shown before the request and hidden at the end of the callback, whether
        // or not the purchase succeeded.
        UIIndicator.Display(true);
        TMonoSingleton<IAPManager>.Instance.IAPReadyRequest(info.storeProductDataId, true, storeProductData.cost_value,
            (bool result, UnityEngine.Purchasing.PurchaseEventArgs purchaseEventArgs, string error) =>
            {
                if (result)
                {
                    // The main reward is queued as mail carrying the product's type_id, type and
                    // count, and it expires time_limit seconds from now.
                    var postList = ClientSaveData.LoadPostInfoList();
                    MailData mailData = TMonoSingleton<LogicDataManager>.Instance.MailDataStorage.MailDataDict[iapData.mail];
                    var postInfo = new DSClientData.PostInfo()
                    {
                        expiredTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime.AddSeconds(mailData.time_limit),
                        titleKey = mailData.name,
                        messageKey = mailData.desc,
                        rewardInfo = new DSClientData.PostRewardInfo()
                        {
                            id = storeProductData.type_id,
                            costType = storeProductData.type,
                            amount = storeProductData.count
                        }
                    };
                    postList.postInfoList.Add(postInfo);

                    // 보너스가 있으면 보너스 우편 추가
                    if (storeProductData.bonus_count > 0)
                    {
                        // This mail uses the same title, message and expiry as the main one.
                        postInfo = new DSClientData.PostInfo()
                        {
                            expiredTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime.AddSeconds(mailData.time_limit),
                            titleKey = mailData.name,
                            messageKey = mailData.desc,
                            rewardInfo = new DSClientData.PostRewardInfo()
                            {
                                id = storeProductData.bonus_type_id,
                                costType = storeProductData.bonus_type,
                                amount = storeProductData.bonus_count
                            }
                        };
                        postList.postInfoList.Add(postInfo);
                    }

                    // The post list is saved first, then the game UI is flagged for new mail and
                    // the template's popup text is shown.
                    ClientSaveData.SavePostInfoList(postList);

                    UIGame uiGame = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
                    uiGame.EnableNewPostImage(true);
                    TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                        TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(mailData.popup));

                    // Each successful purchase counts as one sale regardless of the pack's count,
                    // and the timestamp feeds the next reset check.
                    info.soldCount += 1;
                    info.lastPurchaseTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
                    ClientSaveData.SaveCrystalStoreInfo(m_storeInfo);
                    RefreshScrollView();

                    // Runs only on success, after the local save.
                    TMonoSingleton<UserManager>.Instance.BackupUserDataToServer();
                }

                UIIndicator.Display(false);
            });
    }
}
