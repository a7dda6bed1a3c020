/*
 * Drives the package store list. It loads saved purchase history, aligns it with the package table
 * and its reset times, saves it, and feeds it to a recycling vertical scroll view. updateCell
 * gives each visible cell its product, an alternating background and selectPurchaseButton as its
 * purchase callback. A purchase re-syncs the history, checks the limit and starts an IAP request.
 * On success it grants direct rewards or queues mail and daily-package records, raises the sold
 * count, saves and redraws. m_storeInfo is the list that cells index into and that purchases
 * change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using PelbeLor.Library;

public class UIPackageStore : MonoBehaviour
{
    [SerializeField]
    private LoopVerticalScrollRect m_scrollRect;
    [SerializeField]
    private Sprite m_spriteFirstCellBackground;
    [SerializeField]
    private Sprite m_spriteSecondCellBackground;

    private DSClientData.PackageStoreInfo m_storeInfo;

    /// <summary>
    /// Must run before RefreshScrollView or any purchase, because both read m_storeInfo.
    /// </summary>
    public void Initialize()
    {
        // 저장된 데이터를 불러온다(시간 경과에 따른 데이터 갱신 포함). 업데이트된 데이터는 파일로 저장한다.
        m_storeInfo = updateStoreInfo(ClientSaveData.LoadPackageStoreInfo());

        // 갱신된 구매 내역에 따라 스크롤 뷰 갱신
        m_scrollRect.SetUpdateCellEvent(updateCell);
        m_scrollRect.prefabName = "PackageStore Cell";
        m_scrollRect.totalCount = m_storeInfo.products.Count;
        // An empty product list hides the scroll view instead of filling it.
        if (m_scrollRect.totalCount > 0)
        {
            m_scrollRect.gameObject.SetActive(true);
            m_scrollRect.RefillCells(0);
        }
        else
        {
            m_scrollRect.gameObject.SetActive(false);
        }
    }
    
    // PackageStoreInfo를 갱신된 구매 내역으로 업데이트하기
    private DSClientData.PackageStoreInfo updateStoreInfo(DSClientData.PackageStoreInfo beforeStoreInfo)
    {
        if (beforeStoreInfo == null)
        {
            beforeStoreInfo = new DSClientData.PackageStoreInfo();
        }

        int storeId = 2;
        StoreData storeData = TMonoSingleton<LogicDataManager>.Instance.StoreDataStorage.StoreDataDict[storeId];
        foreach (var aData in TMonoSingleton<LogicDataManager>.Instance.StorePackageDataStorage.StorePackageDataDict)
        {
            // Only packages with open equal to 1 get records, and a package seen for the first
            // time starts at sold count 0.
            if (aData.Value.open == 1)
            {
                // 기록을 확인한 후 증감(기록이 없다면 구매 횟수 0 값을 가진 요소 추가)
                var product = beforeStoreInfo.products.Find(x => x.storeProductDataId == aData.Key);

                if (product == null)
                {
                    product = new DSClientData.StoreProductInfo();
                    product.soldCount = 0;
                    product.storeProductDataId = aData.Key;

                    beforeStoreInfo.products.Add(product);
                }
                else
                {
                    // 구매 내역 초기화
                    StockType stockType = (StockType)aData.Value.buy_type;
                    // Daily and monthly counts reset when the last purchase is before the current
                    // day's or month's reset time. Unlimited products keep their count.
                    if (stockType == StockType.kDaily)
                    {
                        // 구매 시간이 그날의 리셋 시간보다 전이라면 초기화
                        if (product.lastPurchaseTime < TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime)
                        {
                            product.soldCount = 0;
                        }
                    }
                    else if (stockType == StockType.kMonthly)
                    {
                        // 구매 시간이 그달의 리셋 시간보다 전이라면 초기화
                        if (product.lastPurchaseTime < TMonoSingleton<ClientTimeManager>.Instance.CurrentMonthResetTime)
                        {
                            product.soldCount = 0;
                        }
                    }
                    else if (stockType == StockType.kDays)
                    {
                        // For kDays the window is the largest give_value among contents with
                        // give_type 2; a purchase at 15:00 on day 1 with a largest value of 7
                        // resets once midnight of day 8 has passed.
                        int target = 2;
                        int maxValue = 0;
                        for (int i = 0; i < aData.Value.contents.Count; i++)
                        {
                            if (aData.Value.contents[i].give_type == target)
                            {
                                maxValue = Mathf.Max(maxValue, aData.Value.contents[i].give_value);
                            }
                        }

                        // Subtracting TimeOfDay moves lastPurchaseTime back to midnight of its own
                        // day before the days are added.
                        if (product.lastPurchaseTime.AddSeconds(-product.lastPurchaseTime.TimeOfDay.TotalSeconds).AddDays(maxValue) < TMonoSingleton<ClientTimeManager>.Instance.UtcTime)
                        {
                            product.soldCount = 0;
                        }
                    }
                }
            }
        }

        // 판매 종료된 상품 데이터 삭제 후 순서대로 정렬
        beforeStoreInfo.products.RemoveAll(x =>
        {
            StorePackageData packageData;
            return !TMonoSingleton<LogicDataManager>.Instance.StorePackageDataStorage.StorePackageDataDict.TryGetValue(x.storeProductDataId, out packageData) || packageData.open == 0;
        });
        beforeStoreInfo.products.Sort((x1, x2) =>
            TMonoSingleton<LogicDataManager>.Instance.StorePackageDataStorage.StorePackageDataDict[x1.storeProductDataId].order.CompareTo(
                TMonoSingleton<LogicDataManager>.Instance.StorePackageDataStorage.StorePackageDataDict[x2.storeProductDataId].order));
        ClientSaveData.SavePackageStoreInfo(beforeStoreInfo);
        return beforeStoreInfo;
    }

    public void RefreshScrollView()
    {
        // The count is read again because a purchase or re-sync can change the list.
        m_scrollRect.totalCount = m_storeInfo.products.Count;
        m_scrollRect.RefreshCells();
    }

    private void updateCell(GameObject cellObject, int index)
    {
        // Odd indexes get the second background and even ones the first, so index 0 uses the first
        // and index 1 the second.
        var cell = cellObject.GetComponent<UIPackageStoreCell>();

        // 구매 버튼을 눌렀을 때 선택한 cell의 storeData 설정
        cell.SetSelectPurchaseButtonEvent(selectPurchaseButton);

        // cell에 상품 데이터로 출력
        cell.SetProductInfo(
            m_storeInfo.products[index],
            index % 2 != 0 ? m_spriteSecondCellBackground : m_spriteFirstCellBackground
        );
    }

    private void selectPurchaseButton(DSClientData.StoreProductInfo info)
    {
        // Re-syncing first clears a daily or monthly count whose reset came due while the store
        // was open. Because the list is edited in place, info still refers to its record and sees
        // that reset.
        m_storeInfo = updateStoreInfo(m_storeInfo);
        var data = TMonoSingleton<LogicDataManager>.Instance.StorePackageDataStorage.StorePackageDataDict[info.storeProductDataId];

        // buy_value 0 means no limit; otherwise, for example, buy_value 3 with 3 sold shows an
        // alert and stops the purchase.
        if (data.buy_value != 0 && info.soldCount >= data.buy_value)
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_cannotpurchasemore"));
            return;
        }

        // This indicator is hidden at the end of the callback whether the purchase succeeded or
        // failed.
        UIIndicator.Display(true, true);

        TMonoSingleton<IAPManager>.Instance.IAPReadyRequest(info.storeProductDataId, false, data.iap_id,
        (bool result, PurchaseEventArgs purchaseEventArgs, string error) =>
        {
            // On failure nothing is granted or counted.
            if (result == true)
            {
                // 우편 데이터 전처리
                var postInfoList = ClientSaveData.LoadPostInfoList();
                var dailyPackageContentList = ClientSaveData.LoadDailyPackageContentList();

                for (int i = 0; i < data.contents.Count; i++)
                {
                    // Contents with mail 0 are granted at once through AddReward; all others
                    // become post entries in the saved post list.
                    if (data.contents[i].mail == 0) // 우편 사용안하는 보상
                    {
                        RandomTableTargetData aData = new RandomTableTargetData();
                        aData.target = data.contents[i].reward_type;
                        aData.option = data.contents[i].reward_product;
                        aData.count = data.contents[i].reward_count;

                        TMonoSingleton<UserManager>.Instance.AddReward(aData, "IAP(우편x)");
                    }
                    else // 우편 보상 우선 보상 순서를 저장하고 이후 114에서 순차적으로 지급한다.
                    {                        
                        // mail data update
                        var mailData = TMonoSingleton<LogicDataManager>.Instance.MailDataStorage.MailDataDict[data.contents[i].mail];
                        DSClientData.PostInfo aDataPostInfo = new DSClientData.PostInfo();
                        // Expiry is the current UTC time plus the mail's time_limit seconds.
                        aDataPostInfo.expiredTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime.AddSeconds(mailData.time_limit);
                        aDataPostInfo.titleKey = mailData.name;
                        aDataPostInfo.messageKey = mailData.desc;
                        aDataPostInfo.rewardInfo = new DSClientData.PostRewardInfo();
                        aDataPostInfo.rewardInfo.id = data.contents[i].reward_product;
                        aDataPostInfo.rewardInfo.costType = data.contents[i].reward_type;
                        aDataPostInfo.rewardInfo.amount = data.contents[i].reward_count;
                        
                        // Only the first content item can raise the mail popup, and only if it is
                        // a mail reward.
                        if (i == 0)
                        {
                            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(mailData.popup));
                        }

                        // give_type 2 contents also record a daily-package entry that counts the
                        // first delivery as received, out of give_value in total. The title is
                        // formatted with 1 and stored as plain text instead of a string key.
                        if (data.contents[i].give_type == 2)
                        {
                            var dp = new DSClientData.DailyPackageContent();
                            dp.resetTimeOfPurchaseDay = TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime;
                            dp.lastReceivedTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
                            dp.rewardId = data.contents[i].reward_product;
                            dp.costType = data.contents[i].reward_type;
                            dp.amount = (int)data.contents[i].reward_count;
                            dp.receivedCount = 1;
                            dp.totalReceiveCount = data.contents[i].give_value;
                            dp.mailId = data.contents[i].mail;

                            dailyPackageContentList.dailyPacakgeContentList.Add(dp);
                            
                            aDataPostInfo.titleUseStringKey = false;
                            aDataPostInfo.titleKey = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(mailData.name), 1);
                        }

                        // 이후 보상 114에서 출력을 위한 리스트만 저장
                        postInfoList.postInfoList.Add(aDataPostInfo);
                    }
                }
                
                // Both lists are saved once after the loop, and then the game UI's new-post marker
                // is turned on.
                ClientSaveData.SaveDailyPackageContentList(dailyPackageContentList);
                ClientSaveData.SavePostInfoList(postInfoList);
                (TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).EnableNewPostImage(true);

                // 구매 횟수 증감
                info.soldCount++;
                info.lastPurchaseTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
                ClientSaveData.SavePackageStoreInfo(m_storeInfo);

                // The list is redrawn with the new count, then user data is backed up to the
                // server.
                RefreshScrollView();
                TMonoSingleton<UserManager>.Instance.BackupUserDataToServer();
            }

            UIIndicator.Display(false, true);
        });
    }
}
