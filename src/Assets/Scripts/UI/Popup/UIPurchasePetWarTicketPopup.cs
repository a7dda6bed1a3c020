/*
 * Offers two ways to refill pet war tickets: watching an ad on button 1 or paying crystals on
 * button 2. DrawPopup labels and prices the cost button and starts checkButton1Timer, which
 * disables the ad button until a saved next-available time. A successful ad adds one ticket,
 * stores a new next-available time and closes the popup. The crystal path asks for confirmation,
 * deducts the cost, adds a ticket and closes. addPetWarTicket does the shared ticket update for
 * both paths. The class also holds store-history refresh helpers and a general paid purchase
 * routine.
 */
using System;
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

public class UIPurchasePetWarTicketPopup : UIPopupBase
{
	[SerializeField] Text m_textTitle;
	[SerializeField] Text m_textMessage;
	[SerializeField] Text m_textButton1_1;
	[SerializeField] Button m_button1;
	[SerializeField] Sprite m_spriteEnableButton1;
	[SerializeField] Sprite m_spriteDisableButton1;
	[SerializeField] CostButton m_costButton2;
	[SerializeField] Text m_textButton1Timer;
	[SerializeField] GameObject m_objectButton1Timer;

	public override UIPopupType GetPopupType()
	{
		return UIPopupType.kPurchasePetWarTicket;
	}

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
		m_costButton2.SetName(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_button_ticket2"));       // 펫 결투장 입장권 충전
		// 펫 결투장 입장권 모두 충전!
		m_costButton2.SetButton(OnClickButton2);
		// The price shown is pvp_energy_recharge_cost crystals, the same value OnClickButton2
		// checks and charges.
		m_costButton2.SetCost(CostType.kCrystal, TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_energy_recharge_cost);

        // Restarted by name so that repeated DrawPopup calls leave only one timer running.
        StopCoroutine("checkButton1Timer");
        StartCoroutine("checkButton1Timer");

	}

	/// <summary>
	/// The saved lastDisplayingTime holds the moment the ad button becomes usable, with the delay
	/// already added when it was saved. It is therefore compared with UtcTime directly. While time
	/// remains, the button is disabled with a countdown; when the time passes, the button is
	/// enabled again.
	/// </summary>
	private IEnumerator checkButton1Timer()
	{
        var data = ClientSaveData.LoadPetWarTicketADDelayTime();

        var ticketADDelayTime = data.lastDisplayingTime;                                                // 이 시간 이후에 광고 재생 가능
        var remainingEnableTime = ticketADDelayTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime;              // 앞으로 남은 시간

        if (remainingEnableTime.TotalSeconds > 0d)
        {
            m_objectButton1Timer.SetActive(true);
            CommonLogic.EnableSprite(m_button1.image, m_spriteDisableButton1, false, 1f, 1f);
            m_button1.enabled = false;
        }

        while (remainingEnableTime.TotalSeconds > 0d)
        {
            // Uses the same minutes:seconds format with hours folded into minutes, so 2 h 0 min 9
            // s shows as 120:09.
            m_textButton1Timer.text = string.Format("{0:00}:{1:00}", remainingEnableTime.Hours < 1 ? remainingEnableTime.Minutes : remainingEnableTime.Hours * 60 + remainingEnableTime.Minutes, remainingEnableTime.Seconds);
            remainingEnableTime = data.lastDisplayingTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime;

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

        // Reloads the record and repeats the timer check. A click before the stored time then
        // returns without playing an ad, whatever state the button is in.
        var data = ClientSaveData.LoadPetWarTicketADDelayTime();

        var ticketADDelayTime = data.lastDisplayingTime;                                                // 이 시간 이후에 광고 재생 가능
        var remainingEnableTime = ticketADDelayTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime;              // 앞으로 남은 시간

        if (remainingEnableTime.TotalSeconds > 0d) return;

        // The indicator is hidden again in the ad callback, whether or not the ad succeeded.
        UIIndicator.Display(true);

        TMonoSingleton<ADManager>.Instance.ShowRewardVideo((result, useADSkipTicket) =>       // 광고 보기
        {
            UIIndicator.Display(false);

            if (result == true)
            {
                // 펫 결투장 티켓 1개 충전
                addPetWarTicket(false);

                // ~가 입장권 충전 메세지 표시
                TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_ads_reward"), useADSkipTicket == false ? TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_ads_reward") : TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_adsbox_ticket"), null);

                // 입장권 충전 시도 가능 시간 갱신
                data.lastDisplayingTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime.AddSeconds(TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_energy_recharge_ads_cost);
                // The time set just above is now plus pvp_energy_recharge_ads_cost seconds. For
                // example, a value of 600 at 12:00:00 UTC gives 12:10:00, which checkButton1Timer
                // counts down to on the next DrawPopup.
                ClientSaveData.SavePetWarTicketADDelayTime(data);

                buttonClickEvent(0);
            }
        }, "펫 결투장 입장권 충전");

    }

    /// <summary>
    /// Changes the pet dungeon ticket record in place and saves it. With isMax, the count is set to
    /// the maximum and nextChargeTime to now. Otherwise one ticket is added, and maxCount is only
    /// used in the isMax branch. If the game UI exists, its competition view is refreshed so the
    /// new count shows.
    /// </summary>
    protected void addPetWarTicket(bool isMax)
    {
        var ticketInfo = TMonoSingleton<UserManager>.Instance.GetDungeonTicketInfo(DungeonType.kPet);
        var maxCount = (int)TMonoSingleton<UserManager>.Instance.GetTicketMaxCount(DungeonType.kPet);        // 펫 결투장 최대 횟수
        var refillTime = TMonoSingleton<UserManager>.Instance.GetTicketRechargeTime(DungeonType.kPet);      // 충전 시간

        if (isMax == true)
        {
            ticketInfo.current = maxCount;
            ticketInfo.nextChargeTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
        }
        else
        {
            ticketInfo.current += 1;
        }

        ClientSaveData.SaveDungeonTicketInfo(DungeonType.kPet, ticketInfo);

        var ui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
        if (null != ui)
        {
            ui.GetCompetitionView().RefreshView();
        }
    }

    /// <summary>
    /// Crystal refill: the player's balance is checked before anything else. If it is enough, a
    /// sell-style confirmation shows the crystal cost. Only button index 1 then deducts the
    /// crystals, records the spend, adds a ticket through addPetWarTicket(false) and closes the
    /// popup. If it is not enough, the crystal shortage popup opens and this popup closes.
    /// </summary>
    public void OnClickButton2()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        var cost = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_energy_recharge_cost;

        if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(CostType.kCrystal, cost) == true)
        {
            PopupViewDelegate doneDelegate = new PopupViewDelegate();
            doneDelegate.ButtonClicked += (int index) =>
            {
                if (index == 1)
                {
                    // AddCost changes the balance and ChangeCost records the spend; both receive
                    // the negative amount.
                    TMonoSingleton<UserManager>.Instance.AddCost(CostType.kCrystal, -cost);

                    ConsumeCostData consumeCostData = new ConsumeCostData();
                    consumeCostData.type = CostType.kCrystal;
                    consumeCostData.cost = -cost;
                    consumeCostData.description = "펫 결투장 입장권 모두 충전";
                    TMonoSingleton<UserManager>.Instance.ChangeCost(consumeCostData);

                    // 펫 결투장 입장권 충전
                    addPetWarTicket(false);

                    buttonClickEvent(0);
                }
            };

            TMonoSingleton<UIManager>.Instance.PopupController.DisplaySellPopup(
                        TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_gem_use"),
                        TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_purchasestoreitem"),
                        false,
                        CostType.kGold, 0,
                        true,
                        CostType.kCrystal, cost,
                        doneDelegate, false);
        }
        else
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
            buttonClickEvent(0);
        }
    }

    /// <summary>
    /// Closes with index 1, while the cancel and purchase paths close with 0.
    /// </summary>
    public void OkayButtonClicked()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));
		buttonClickEvent(1);
	}


    /// <summary>
    /// Reconciles the saved normal-store history with the product table for store 1. A null input
    /// starts from a new record, and each new store-1 product gets a zero-count entry. Daily or
    /// monthly entries last bought before the current reset time have soldCount zeroed. Entries
    /// whose product is gone, expired or moved to another store are dropped. The record is then
    /// saved and returned.
    /// </summary>
    private DSClientData.NormalStoreInfo updateStoreInfo(DSClientData.NormalStoreInfo beforeStoreInfo)
    {
        if (beforeStoreInfo == null)
            beforeStoreInfo = new DSClientData.NormalStoreInfo();

        int storeType = 1;
        var storeData = TMonoSingleton<LogicDataManager>.Instance.StoreDataStorage.StoreDataDict[storeType];
        foreach (var aData in TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict)
        {
            if (aData.Value.store_id == storeType)
            {
                var item = beforeStoreInfo.products.Find(x => { return x.storeProductDataId == aData.Key; });
                if (item == null)
                {
                    item = new DSClientData.StoreProductInfo();
                    item.soldCount = 0;
                    item.storeProductDataId = aData.Key;
                    beforeStoreInfo.products.Add(item);
                }
                else    // 상품 갯수 초기화 체크
                {
                    var stockType = (StockType)aData.Value.stock_type;
                    if (stockType == StockType.kDaily)
                    {
                        if (item.lastPurchaseTime < TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime)
                        {
                            item.soldCount = 0;
                        }
                    }
                    else if (stockType == StockType.kMonthly)
                    {
                        if (item.lastPurchaseTime < TMonoSingleton<ClientTimeManager>.Instance.CurrentMonthResetTime)
                        {
                            item.soldCount = 0;
                        }
                    }
                }
            }
        }

        var utcNow = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
        beforeStoreInfo.products.RemoveAll(x =>
        {
            StoreProductData data;
            if (TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict.TryGetValue(x.storeProductDataId, out data) == false || data.end_time < utcNow || data.store_id != storeType)
                return true;
            else
                return false;
        });

        ClientSaveData.SaveNormalStoreInfo(beforeStoreInfo);

        return beforeStoreInfo;
    }

    /// <summary>
    /// Overload chosen by argument type. It applies the same rules to store 2 with ItemStoreInfo
    /// and saves through SaveItemStoreInfo.
    /// </summary>
    private DSClientData.ItemStoreInfo updateStoreInfo(DSClientData.ItemStoreInfo beforeStoreInfo)
    {
        if (beforeStoreInfo == null)
            beforeStoreInfo = new DSClientData.ItemStoreInfo();

        int storeType = 2;
        var storeData = TMonoSingleton<LogicDataManager>.Instance.StoreDataStorage.StoreDataDict[storeType];
        foreach (var aData in TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict)
        {
            if (aData.Value.store_id == storeType)
            {
                var item = beforeStoreInfo.products.Find(x => { return x.storeProductDataId == aData.Key; });
                if (item == null)
                {
                    item = new DSClientData.StoreProductInfo();
                    item.soldCount = 0;
                    item.storeProductDataId = aData.Key;
                    beforeStoreInfo.products.Add(item);
                }
                else    // 상품 갯수 초기화 체크
                {
                    var stockType = (StockType)aData.Value.stock_type;
                    if (stockType == StockType.kDaily)
                    {
                        if (item.lastPurchaseTime < TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime)
                        {
                            item.soldCount = 0;
                        }
                    }
                    else if (stockType == StockType.kMonthly)
                    {
                        if (item.lastPurchaseTime < TMonoSingleton<ClientTimeManager>.Instance.CurrentMonthResetTime)
                        {
                            item.soldCount = 0;
                        }
                    }
                }
            }
        }

        var utcNow = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
        beforeStoreInfo.products.RemoveAll(x =>
        {
            StoreProductData data;
            if (TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict.TryGetValue(x.storeProductDataId, out data) == false || data.end_time < utcNow || data.store_id != storeType)
                return true;
            else
                return false;
        });

        ClientSaveData.SaveItemStoreInfo(beforeStoreInfo);

        return beforeStoreInfo;
    }

    #region Button Click

    /// <summary>
    /// Paid purchase. When the player can afford cost in costType, the cost is deducted, logged to
    /// analytics and recorded with the product id. The product's reward is then granted and the
    /// entry's soldCount and lastPurchaseTime are updated. The save callback persists the matching
    /// record and the popup closes. A crystal shortfall opens the shortage popup and closes this
    /// popup; any other shortfall only shows a tooltip and leaves it open.
    /// </summary>
    private void purchase(CostType costType, double cost, DSClientData.StoreProductInfo info, StoreProductData data, Action save)
    {
        if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost) == true)
        {
            TMonoSingleton<UserManager>.Instance.AddCost(costType, -cost);

            DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(costType), AnalyticsAction.Purchase_Product, info == null ? string.Empty : info.storeProductDataId.ToString(), cost);

            ConsumeCostData consumeCostData = new ConsumeCostData();
            consumeCostData.type = costType;
            consumeCostData.cost = -cost;
            consumeCostData.description = "게임속도 팝업";
            consumeCostData.option = info == null ? string.Empty : info.storeProductDataId.ToString();
            TMonoSingleton<UserManager>.Instance.ChangeCost(consumeCostData);

            RandomTableTargetData rewardData = new RandomTableTargetData();
            rewardData.target = data.type;
            rewardData.option = data.type_id;

            #region 가져가야할 MAX KEY 계산
            // Type 1 rewards grow with the normal dungeon level: count = data.count ×
            // constant^(level − 1), where constant = store_ads_gold_value × 0.01. For example,
            // count 100, store_ads_gold_value 110 and level 3 give 100 × 1.1² = 121. At level 1 or
            // below, the base count is used.
            if (data.type == 1)
            {
                var key = TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().Level;                 //일반던전 층수 
                var constant = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.store_ads_gold_value * 0.01;    //reward 계수

                double count = key <= 1 ? data.count : (data.count * Math.Pow(constant, key - 1));
                rewardData.count = count;
            }
            else                                                 
                rewardData.count = data.count;
            #endregion


            TMonoSingleton<UserManager>.Instance.AddReward(rewardData, "게임속도 팝업");

            info.soldCount++;
            info.lastPurchaseTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
            // The caller's save callback decides which store record is written, so info must be an
            // entry of that record for the update to persist.
            save();

            buttonClickEvent(0);
        }
        else if (costType == CostType.kCrystal)
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
            buttonClickEvent(0);
        }
        else
        {
            TooltipTextComponent.PlayCostNotEnoughMessage(costType);
        }
    }
    #endregion
}
