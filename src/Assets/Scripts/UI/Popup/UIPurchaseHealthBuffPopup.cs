/*
 * Shows a popup that offers a health buff product paid for by watching a rewarded ad. DrawPopup
 * refreshes the saved store-1 purchase history with updateStoreInfo and keeps it in
 * m_normalStoreInfo. It then fills the labels, reads the product id from global values and
 * restarts checkButton1Timer, which keeps the button disabled with a countdown until the product's
 * cooldown has passed. OnClickButton1 checks the stock and, for passive products, whether the buff
 * is already owned, then calls purchaseButton1. On a successful ad, purchaseButton1 grants the
 * reward, stamps the purchase time and saves that same history object.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;
using PelbeLor;
#region SERVERCONTENTS_NAMESPACE
#endregion // SERVERCONTENTS_NAMESPACE
using DSClientData;

public class UIPurchaseHealthBuffPopup : UIPopupBase
{
	[SerializeField] Text m_textButton1;
	[SerializeField] Text m_textButton1_1;
	[SerializeField] Button m_button1;
	[SerializeField] Sprite m_spriteEnableButton1;
	[SerializeField] Sprite m_spriteDisableButton1;
	[SerializeField] Text m_textButton1Timer;
	[SerializeField] GameObject m_objectButton1Timer;

	/// <summary>
	/// Store product id read from global values in DrawPopup. Both the timer coroutine and the
	/// click handler look up product data and purchase history by it, so it must be set before
	/// either runs.
	/// </summary>
	int m_productId_1;

    /// <summary>
    /// Purchase history for store 1, refreshed and saved in DrawPopup. purchaseButton1 changes one
    /// of its entries and then saves this whole object.
    /// </summary>
    private DSClientData.NormalStoreInfo m_normalStoreInfo;

    public override UIPopupType GetPopupType()
	{
		return UIPopupType.kPurchaseHealthBuff;
	}

	/// <summary>
	/// The bottom ad banner is shown while this popup is enabled and hidden again in DisablePopup.
	/// </summary>
	public override void EnablePopup()
	{
        TMonoSingleton<ADManager>.Instance.ShowBottomBanner();
    }

	public override void DisablePopup()
	{
		TMonoSingleton<ADManager>.Instance.HideBottomBanner();
    }

	public void DrawPopup()
	{
        // Must run before the coroutine starts, because checkButton1Timer reads m_normalStoreInfo
        // on its first step.
        m_normalStoreInfo = updateStoreInfo(ClientSaveData.LoadNormalStoreInfo());

        m_textButton1.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_hpup_button1");           // 체력 공법 강화
        m_textButton1_1.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_button1_1");             // 광고보기

        m_productId_1 = (int)TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.popup_hpup_button_1;

        // Stopping by name first keeps a single timer running when DrawPopup is called again.
        // StopCoroutine with a string only stops coroutines that were started with that same
        // string, which is why both calls use the name. The new coroutine runs synchronously up to
        // its first yield, so m_productId_1 must already be set.
        StopCoroutine("checkButton1Timer");
        StartCoroutine("checkButton1Timer");
    }

	/// <summary>
	/// The button becomes usable cost_cooltime seconds after lastPurchaseTime. While time remains,
	/// it shows the timer object and the disabled sprite, turns off the Button component and
	/// updates the label once per frame. When the time has passed, or had already passed, it
	/// restores the enabled state.
	/// </summary>
	private IEnumerator checkButton1Timer()
	{
        var storeProductData = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict[m_productId_1];        // 상품별 데이터
        var storeProductInfo = m_normalStoreInfo.products.Find(x => x.storeProductDataId == m_productId_1);                                // 유저별 구매 내역

        // Without a history entry the coroutine ends at once and leaves the button as it was.
        if (storeProductInfo == null) yield break;

        var ticketADDelayTime = storeProductInfo.lastPurchaseTime.AddSeconds(storeProductData.cost_cooltime);         // 이 시간 이후에 광고 재생 가능
        var remainingEnableTime = ticketADDelayTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime;              // 앞으로 남은 시간

        if (remainingEnableTime.TotalSeconds > 0d)
        {
            m_objectButton1Timer.SetActive(true);
            CommonLogic.EnableSprite(m_button1.image, m_spriteDisableButton1, false, 1f, 1f);
            m_button1.enabled = false;
        }

        while (remainingEnableTime.TotalSeconds > 0d)
        {
            // Whole hours are folded into the minutes, so 1 h 5 min 30 s shows as 65:30 and 4 min
            // 7 s as 04:07.
            m_textButton1Timer.text = string.Format("{0:00}:{1:00}", remainingEnableTime.Hours < 1 ? remainingEnableTime.Minutes : remainingEnableTime.Hours * 60 + remainingEnableTime.Minutes, remainingEnableTime.Seconds);
            // The end time is recomputed from lastPurchaseTime every frame, so the loop ends as
            // soon as UtcTime passes it.
            remainingEnableTime = storeProductInfo.lastPurchaseTime.AddSeconds(storeProductData.cost_cooltime) - TMonoSingleton<ClientTimeManager>.Instance.UtcTime;

            yield return null;
        }

        m_objectButton1Timer.SetActive(false);
        CommonLogic.EnableSprite(m_button1.image, m_spriteEnableButton1, false, 1f, 1f);
        m_button1.enabled = true;
    }

    public void CancelButtonClicked()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
		buttonClickEvent(0);
	}

    public void OnClickButton1()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        var storeProductData = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict[m_productId_1];        // 상품별 데이터
        var storeProductInfo = m_normalStoreInfo.products.Find(x => x.storeProductDataId == m_productId_1);                                //상품별 유저 정보

        // With no history entry for the product, no purchase is attempted.
        if (storeProductInfo == null) return;

        // A stock of 0 means no limit. Otherwise soldCount, which updateStoreInfo resets for daily
        // and monthly products, is compared against the stock.
        if (storeProductData.stock != 0 && storeProductInfo.soldCount >= storeProductData.stock)
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_cannotpurchasemore"), null);
            return;
        }

        // Type 12 products grant a passive. A confirmation alert is shown if the player already
        // holds a reward passive with the same id, or if the product is a fixed game-speed passive
        // and any fixed game-speed passive is held. In that case the purchase only goes ahead when
        // button index 1 is pressed.
        if (storeProductData.type == 12)
        {
            // 일반 Passive 타입 아이템일 때 유저가 가진 패시브가 있는지 체크
            var passiveData = TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[storeProductData.type_id];
            List<Passive> passiveList = TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveOwnerType.kReward);

            bool isGameSpeedBuff = (passiveData.target_type == (int)PassiveTargetType.kGameSpeed_Fix);   //게임속도 패시브 체크
            var passiveDataRewarded = passiveList.Find(x =>
            {
                // 상품의 패시브 속성에 따라 체크 하는 값이 다름
                return (isGameSpeedBuff == true && x.targetType == PassiveTargetType.kGameSpeed_Fix) || x.id == storeProductData.type_id;
            });

            if (passiveDataRewarded != null)
            {
                PopupViewDelegate doneDelegate = new PopupViewDelegate();
                doneDelegate.ButtonClicked += (int index) => 
                {
                    if (index == 1)
                    {
                        purchaseButton1(storeProductData, storeProductInfo);
                    }
                };

                // 패시브 효과가 상품 구매 보상으로 다시 들어오는게 아니고 실시간 Time 값을 체크하여 패시브 유무판단
                TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_gamespeed_buy"), doneDelegate, true, false);
                return;
            }
        }
        purchaseButton1(storeProductData, storeProductInfo);
    }

    /// <summary>
    /// Only the view-ad cost type is acted on; for any other cost type the method does nothing. The
    /// loading indicator stays up while the ad plays and is hidden in the callback whatever the
    /// result.
    /// </summary>
    void purchaseButton1(StoreProductData sData,StoreProductInfo sInfo)
    {
        

        CostType costType = (CostType)sData.cost_type;            // 재화 타입
        double cost = sData.cost_value;                                 // 재화 갯수

        if (costType == CostType.kViewAD)
        {
            UIIndicator.Display(true);

            TMonoSingleton<ADManager>.Instance.ShowRewardVideo((s, useADSkipTicket) =>       // 광고 보기
            {
                UIIndicator.Display(false);

                if (s == true)
                {
                    RandomTableTargetData rewardData = new RandomTableTargetData();
                    rewardData.target = sData.type;
                    rewardData.option = sData.type_id;
                    rewardData.count = sData.count;

                    TMonoSingleton<UserManager>.Instance.AddReward(rewardData, "체력버프 팝업");
                    
                    // sInfo is an entry of m_normalStoreInfo.products, so saving the whole object
                    // persists the new count. It also saves the purchase time that starts the next
                    // cooldown.
                    sInfo.soldCount++;
                    sInfo.lastPurchaseTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
                    ClientSaveData.SaveNormalStoreInfo(m_normalStoreInfo);

                    // Refreshes views that show the purchase: the main store tab only if it is
                    // currently active, and the top-menu buff icon timer.
                    var ui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
                    if (null != ui)
                    {
                        if (ui.GetMainStoreView().gameObject.activeSelf)
                        {
                            ui.GetMainStoreView().TabRefresh();
                        }

                        ui.CheckTopMenuBuffIconTimer();
                    }

                    // Closes this popup before the reward message appears. The message text
                    // differs when an ad skip ticket was used.
                    buttonClickEvent(0);

                    TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_ads_reward"), useADSkipTicket == false ? TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_ads_reward") : TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_adsbox_ticket"), null);
                     
                }
            }, "상단 체력 버프 광고");
        }

    }

    /// <summary>
    /// Brings the saved store-1 history in line with the product table. A null record is replaced
    /// by a new one, and each store-1 product without an entry gets one with soldCount 0. Daily or
    /// monthly entries last bought before today's or this month's reset time are set back to
    /// soldCount 0. Entries whose product is gone, past end_time or moved to another store are
    /// removed. The result is saved and then returned.
    /// </summary>
    private DSClientData.NormalStoreInfo updateStoreInfo(DSClientData.NormalStoreInfo beforeStoreInfo)
    {
        if (beforeStoreInfo == null)
            beforeStoreInfo = new DSClientData.NormalStoreInfo();

        int storeType = 1;
        var storeData = TMonoSingleton<LogicDataManager>.Instance.StoreDataStorage.StoreDataDict[storeType];
        foreach (var aData in TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict)
        {
            if (aData.Value.store_id != storeType)
                continue;

            var item = beforeStoreInfo.products.Find(x => x.storeProductDataId == aData.Key);
            if (item == null)
            {
                item = new DSClientData.StoreProductInfo();
                item.soldCount = 0;
                item.storeProductDataId = aData.Key;
                beforeStoreInfo.products.Add(item);
                // A newly created entry skips the reset check.
                continue;
            }

            // 상품 갯수 초기화 체크
            var stockType = (StockType)aData.Value.stock_type;
            bool needReset = false;
            if (stockType == StockType.kDaily)
                needReset = item.lastPurchaseTime < TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime;
            else if (stockType == StockType.kMonthly)
                needReset = item.lastPurchaseTime < TMonoSingleton<ClientTimeManager>.Instance.CurrentMonthResetTime;

            if (needReset)
                item.soldCount = 0;
        }

        var utcNow = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
        beforeStoreInfo.products.RemoveAll(x =>
        {
            StoreProductData data;
            bool exists = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict.TryGetValue(x.storeProductDataId, out data);
            return exists == false || data.end_time < utcNow || data.store_id != storeType;
        });

        ClientSaveData.SaveNormalStoreInfo(beforeStoreInfo);

        return beforeStoreInfo;
    }
}
