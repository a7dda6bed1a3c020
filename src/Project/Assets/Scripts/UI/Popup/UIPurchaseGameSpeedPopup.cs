/*
 * Runs a three-button popup for buying a game-speed product. DrawPopup refreshes the saved
 * normal-store and item-store records, fills the localized texts, reads the three product ids from
 * global values and starts a per-frame cooldown coroutine for the first button. The first button
 * is paid by watching a reward video and counts against the normal store (store id 1). The second
 * and third are paid in currency and count against the item store (store id 2). Each click checks
 * the stock limit, may ask for confirmation when a matching reward passive is already active, then
 * grants the reward, bumps the sold count, stamps the purchase time and saves. DrawPopup must run
 * before any click, because the handlers read the ids and records it sets.
 */
using PelbeLor.Library;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPurchaseGameSpeedPopup : UIPopupBase
{
	[SerializeField]
	private Text m_textTitle;

	[SerializeField]
	private Text m_textMessage;

	[SerializeField]
	private Text m_textButton1;

	/// <summary>
	/// Second text line on the first button, filled from its own string key.
	/// </summary>
	[SerializeField]
	private Text m_textButton1_1;

	[SerializeField]
	private Button m_button1;

	/// <summary>
	/// Shown on the first button once its cooldown has run out; the disable sprite is swapped in
	/// while the cooldown is still running.
	/// </summary>
	[SerializeField]
	private Sprite m_spriteEnableButton1;

	[SerializeField]
	private Sprite m_spriteDisableButton1;

	[SerializeField]
	private CostButton m_costButton2;

	[SerializeField]
	private CostButton m_costButton3;

	/// <summary>
	/// Countdown label inside m_objectButton1Timer, rewritten every frame while the first button is
	/// cooling down.
	/// </summary>
	[SerializeField]
	private Text m_textButton1Timer;

	[SerializeField]
	private GameObject m_objectButton1Timer;

	/// <summary>
	/// Product ids for the three buttons, read from global values in DrawPopup. Every click handler
	/// and the timer coroutine look these up in the product table, so they are only valid after
	/// DrawPopup has run.
	/// </summary>
	private int m_productId_1;

	private int m_productId_2;

	private int m_productId_3;

	/// <summary>
	/// Purchase records that DrawPopup rebuilds. The first button's record lives in the normal
	/// store; the second and third buttons' records live in the item store.
	/// </summary>
	private DSClientData.NormalStoreInfo m_normalStoreInfo;

	private DSClientData.ItemStoreInfo m_itemStoreInfo;

	public override UIPopupType GetPopupType()
	{
		return UIPopupType.kPurchaseGameSpeed;
	}

	/// <summary>
	/// Shows the bottom ad banner for as long as the popup is up; DisablePopup hides it again.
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
		// Loading goes through updateStoreInfo, which resets expired daily or monthly counts,
		// drops stale entries and saves before the popup reads the records.
		m_normalStoreInfo = updateStoreInfo(ClientSaveData.LoadNormalStoreInfo());
		m_itemStoreInfo = updateStoreInfo(ClientSaveData.LoadItemStoreInfo());
		m_textTitle.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_gamespeed");
		m_textMessage.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_gamespeed");
		m_textButton1.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_button1");
		m_textButton1_1.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_button1_1");
		m_costButton2.SetName(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_button2"));
		m_costButton2.SetButton(OnClickButton2);
		m_costButton3.SetName(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_button3"));
		m_costButton3.SetButton(OnClickButton3);
		// The ids must be set before the table lookups below and before the coroutine starts,
		// since both read them.
		m_productId_1 = (int)TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.popup_gamespeed_button_1;
		m_productId_2 = (int)TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.popup_gamespeed_button_2;
		m_productId_3 = (int)TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.popup_gamespeed_button_3;
		StoreProductData storeProductData = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict[m_productId_2];
		m_costButton2.SetCost((CostType)storeProductData.cost_type, storeProductData.cost_value);
		StoreProductData storeProductData2 = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict[m_productId_3];
		m_costButton3.SetCost((CostType)storeProductData2.cost_type, storeProductData2.cost_value);
		// Unity's StopCoroutine with a string only stops coroutines started with the same string
		// overload, so both calls use the name. Calling DrawPopup again therefore restarts the
		// timer rather than running two.
		StopCoroutine("checkButton1Timer");
		StartCoroutine("checkButton1Timer");
	}

	/// <summary>
	/// Cooldown end is lastPurchaseTime plus cost_cooltime seconds. If there is no record for the
	/// first product, the coroutine exits and leaves the button as it is.
	/// </summary>
	private IEnumerator checkButton1Timer()
	{
		StoreProductData data = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict[m_productId_1];
		DSClientData.StoreProductInfo info = m_normalStoreInfo.products.Find((DSClientData.StoreProductInfo x) => x.storeProductDataId == m_productId_1);
		if (info == null)
		{
			yield break;
		}
		TimeSpan remainingEnableTime = info.lastPurchaseTime.AddSeconds((double)data.cost_cooltime) - TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
		// The button is only greyed out when time is still left. If the cooldown has already
		// passed, the loop is skipped and the code falls straight through to enabling the button.
		if (remainingEnableTime.TotalSeconds > 0.0)
		{
			m_objectButton1Timer.SetActive(value: true);
			CommonLogic.EnableSprite(m_button1.image, m_spriteDisableButton1, enableNativeSize: false);
			m_button1.enabled = false;
		}
		while (remainingEnableTime.TotalSeconds > 0.0)
		{
			// Minutes include whole hours once an hour or more is left. For example, 1h 5m 7s
			// gives Hours 1, so 1*60+5 = 65 and the label reads "65:07", while 0h 4m 3s reads
			// "04:03". The remaining time is recomputed after the text is written, so the label
			// shows the previous frame's value.
			m_textButton1Timer.text = $"{((remainingEnableTime.Hours < 1) ? remainingEnableTime.Minutes : (remainingEnableTime.Hours * 60 + remainingEnableTime.Minutes)):00}:{remainingEnableTime.Seconds:00}";
			remainingEnableTime = info.lastPurchaseTime.AddSeconds((double)data.cost_cooltime) - TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
			yield return null;
		}
		// Reached when the remaining time is zero or less: hides the countdown and restores the
		// enabled sprite and clickability.
		m_objectButton1Timer.SetActive(value: false);
		CommonLogic.EnableSprite(m_button1.image, m_spriteEnableButton1, enableNativeSize: false);
		m_button1.enabled = true;
	}

	/// <summary>
	/// Plays a click sound and reports index 0 to the popup's listener; OkayButtonClicked reports 1
	/// without a sound.
	/// </summary>
	public void CancelButtonClicked()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
		buttonClickEvent(0);
	}

	public void OnClickButton1()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
		StoreProductData purchaseStoreProductData = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict[m_productId_1];
		DSClientData.StoreProductInfo purchaseProductInfo = m_normalStoreInfo.products.Find((DSClientData.StoreProductInfo x) => x.storeProductDataId == m_productId_1);
		// A stock of 0 means no limit. Otherwise the purchase is refused once soldCount reaches
		// stock; for example, with stock 3 and soldCount 3 the "cannot purchase more" alert is
		// shown and nothing is bought.
		if (purchaseStoreProductData.stock != 0 && purchaseProductInfo.soldCount >= purchaseStoreProductData.stock)
		{
			TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_cannotpurchasemore"));
			return;
		}
		// A confirmation is asked for only when the product type is 12.
		if (purchaseStoreProductData.type == 12)
		{
			PassiveData passiveData = TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[purchaseStoreProductData.type_id];
			List<Passive> passives = TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveOwnerType.kReward);
			bool isGameSpeedBuff = passiveData.target_type == 901;
			// The match succeeds when any reward passive has the same id as the product's type_id.
			// If the product's passive has target_type 901, any reward passive of type
			// kGameSpeed_Fix also counts. When there is a match, the purchase continues only if
			// the confirmation popup reports button index 1.
			if (passives.Find((Passive x) => (!isGameSpeedBuff || x.targetType != PassiveTargetType.kGameSpeed_Fix) ? (x.id == purchaseStoreProductData.type_id) : true) != null)
			{
				PopupViewDelegate callbackDelegate = new PopupViewDelegate();
				callbackDelegate.ButtonClicked += delegate(int index)
				{
					if (index == 1)
					{
						purchaseButton1(purchaseStoreProductData, purchaseProductInfo);
					}
				};
				TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_gamespeed_buy"), callbackDelegate, true, false);
				return;
			}
		}
		purchaseButton1(purchaseStoreProductData, purchaseProductInfo);
	}

	/// <summary>
	/// Acts only when the product's cost type is kViewAD; for any other cost type, nothing happens
	/// here.
	/// </summary>
	private void purchaseButton1(StoreProductData purchaseStoreProductData, DSClientData.StoreProductInfo purchaseProductInfo)
	{
		CostType costType = (CostType)purchaseStoreProductData.cost_type;
		double cost = purchaseStoreProductData.cost_value;
		if (costType == CostType.kViewAD)
		{
			// The indicator covers the screen while the video runs and is taken down first in the
			// callback, whether or not the video succeeded.
			UIIndicator.Display(enable: true, displayImage: true);
			TMonoSingleton<ADManager>.Instance.ShowRewardVideo(delegate(bool s, bool useADSkipTicket)
			{
				UIIndicator.Display(enable: false, displayImage: true);
				if (s)
				{
					// The ad reward uses data.count as it is, without the dungeon-level scaling
					// that purchase applies to type 1.
					RandomTableTargetData randomTableTargetData5 = new RandomTableTargetData();
					randomTableTargetData5.target = purchaseStoreProductData.type;
					randomTableTargetData5.option = purchaseStoreProductData.type_id;
					randomTableTargetData5.count = purchaseStoreProductData.count;
					TMonoSingleton<UserManager>.Instance.AddReward(randomTableTargetData5, "게임속도 팝업");
					// The sold count and purchase time are saved to the normal store record. This
					// purchase time is what checkButton1Timer measures the cooldown from.
					purchaseProductInfo.soldCount++;
					purchaseProductInfo.lastPurchaseTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
					ClientSaveData.SaveNormalStoreInfo(m_normalStoreInfo);
					UIGame uIGame = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
					// The main store view is refreshed only when it is active, so its tab shows
					// the new sold count.
					if (null != uIGame && uIGame.GetMainStoreView().gameObject.activeSelf)
					{
						uIGame.GetMainStoreView().TabRefresh();
					}
					buttonClickEvent(0);
					// The reward alert picks its message by whether an ad-skip ticket was used in
					// place of the video.
					TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_ads_reward"), useADSkipTicket ? TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_adsbox_ticket") : TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_ads_reward"));
				}
			}, "상단 게임속도 버프 광고");
		}
	}

	/// <summary>
	/// Works like OnClickButton1, but the record comes from the item store and payment goes through
	/// checkPurchaseCrystal instead of an ad.
	/// </summary>
	public void OnClickButton2()
	{
		StoreProductData purchaseStoreProductData = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict[m_productId_2];
		DSClientData.StoreProductInfo purchaseProductInfo = m_itemStoreInfo.products.Find((DSClientData.StoreProductInfo x) => x.storeProductDataId == m_productId_2);
		if (purchaseStoreProductData.stock != 0 && purchaseProductInfo.soldCount >= purchaseStoreProductData.stock)
		{
			TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_cannotpurchasemore"));
		}
		else
		{
			if (purchaseStoreProductData.type == 12)
			{
				PassiveData passiveData = TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[purchaseStoreProductData.type_id];
				List<Passive> passives = TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveOwnerType.kReward);
				bool isGameSpeedBuff = passiveData.target_type == 901;
				if (passives.Find((Passive x) => (!isGameSpeedBuff || x.targetType != PassiveTargetType.kGameSpeed_Fix) ? (x.id == purchaseStoreProductData.type_id) : true) != null)
				{
					PopupViewDelegate popupViewDelegate = new PopupViewDelegate();
					popupViewDelegate.ButtonClicked += delegate(int index)
					{
						if (index == 1)
						{
							checkPurchaseCrystal(purchaseStoreProductData, purchaseProductInfo);
						}
					};
					TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_gamespeed_buy"), popupViewDelegate, true, false);
					return;
				}
			}
			checkPurchaseCrystal(purchaseStoreProductData, purchaseProductInfo);
		}
	}

	/// <summary>
	/// Crystal costs need a second confirmation through the sell popup, which shows the price; the
	/// purchase runs only when that popup reports index 1. Any other cost type goes straight to
	/// purchase. Both paths pass a save callback that writes the item store, which is where the
	/// records of buttons 2 and 3 are kept.
	/// </summary>
	private void checkPurchaseCrystal(StoreProductData purchaseStoreProductData, DSClientData.StoreProductInfo purchaseProductInfo)
	{
		CostType costType = (CostType)purchaseStoreProductData.cost_type;
		double cost = purchaseStoreProductData.cost_value;
		if (costType == CostType.kCrystal)
		{
			PopupViewDelegate popViewDelegate = new PopupViewDelegate();
			popViewDelegate.ButtonClicked += delegate(int index)
			{
				if (index == 1)
				{
					purchase(costType, cost, purchaseProductInfo, purchaseStoreProductData, delegate
					{
						ClientSaveData.SaveItemStoreInfo(m_itemStoreInfo);
					});
				}
			};
			TMonoSingleton<UIManager>.Instance.PopupController.DisplaySellPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_gem_use"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_purchasestoreitem"), enableRewardObject: false, CostType.kGold, 0.0, enableCostButton: true, costType, cost, popViewDelegate);
		}
		else
		{
			purchase(costType, cost, purchaseProductInfo, purchaseStoreProductData, delegate
			{
				ClientSaveData.SaveItemStoreInfo(m_itemStoreInfo);
			});
		}
	}

	/// <summary>
	/// Same flow as OnClickButton2, applied to the third product.
	/// </summary>
	public void OnClickButton3()
	{
		StoreProductData purchaseStoreProductData = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict[m_productId_3];
		DSClientData.StoreProductInfo purchaseProductInfo = m_itemStoreInfo.products.Find((DSClientData.StoreProductInfo x) => x.storeProductDataId == m_productId_3);
		if (purchaseStoreProductData.stock != 0 && purchaseProductInfo.soldCount >= purchaseStoreProductData.stock)
		{
			TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_cannotpurchasemore"));
		}
		else
		{
			if (purchaseStoreProductData.type == 12)
			{
				PassiveData passiveData = TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[purchaseStoreProductData.type_id];
				List<Passive> passives = TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveOwnerType.kReward);
				bool isGameSpeedBuff = passiveData.target_type == 901;
				if (passives.Find((Passive x) => (!isGameSpeedBuff || x.targetType != PassiveTargetType.kGameSpeed_Fix) ? (x.id == purchaseStoreProductData.type_id) : true) != null)
				{
					PopupViewDelegate popupViewDelegate = new PopupViewDelegate();
					popupViewDelegate.ButtonClicked += delegate(int index)
					{
						if (index == 1)
						{
							checkPurchaseCrystal(purchaseStoreProductData, purchaseProductInfo);
						}
					};
					TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_gamespeed_buy"), popupViewDelegate, true, false);
					return;
				}
			}
			checkPurchaseCrystal(purchaseStoreProductData, purchaseProductInfo);
		}
	}

	public void OkayButtonClicked()
	{
		buttonClickEvent(1);
	}

	/// <summary>
	/// Brings the normal store (store id 1) up to date with the product table. A null input starts
	/// from an empty record set. A product with no record gets a new one with soldCount 0 and skips
	/// the reset checks.
	/// </summary>
	private DSClientData.NormalStoreInfo updateStoreInfo(DSClientData.NormalStoreInfo beforeStoreInfo)
	{
		if (beforeStoreInfo == null)
		{
			beforeStoreInfo = new DSClientData.NormalStoreInfo();
		}
		int num = 1;
		StoreData storeData = TMonoSingleton<LogicDataManager>.Instance.StoreDataStorage.StoreDataDict[num];
		foreach (KeyValuePair<int, StoreProductData> item in TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict)
		{
			if (item.Value.store_id != num)
			{
				continue;
			}
			DSClientData.StoreProductInfo storeProductInfo = beforeStoreInfo.products.Find((DSClientData.StoreProductInfo x) => x.storeProductDataId == item.Key);
			if (storeProductInfo == null)
			{
				storeProductInfo = new DSClientData.StoreProductInfo();
				storeProductInfo.soldCount = 0;
				storeProductInfo.storeProductDataId = item.Key;
				beforeStoreInfo.products.Add(storeProductInfo);
				continue;
			}
			// Daily stock is reset when the last purchase was before today's reset time, and
			// monthly stock when it was before this month's reset time. For example, a daily
			// product last bought before today's reset goes back to soldCount 0.
			StockType stockType = (StockType)item.Value.stock_type;
			if (stockType == StockType.kDaily)
			{
				if (storeProductInfo.lastPurchaseTime < TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime)
				{
					storeProductInfo.soldCount = 0;
				}
			}
			else if (stockType == StockType.kMonthly && storeProductInfo.lastPurchaseTime < TMonoSingleton<ClientTimeManager>.Instance.CurrentMonthResetTime)
			{
				storeProductInfo.soldCount = 0;
			}
		}
		DateTime utcTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
		// Drops records whose product is no longer in the table, has passed its end_time, or
		// belongs to another store. The result is saved before it is returned.
		beforeStoreInfo.products.RemoveAll((DSClientData.StoreProductInfo x) => !TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict.TryGetValue(x.storeProductDataId, out StoreProductData value) || (value.end_time < utcTime || value.store_id != num));
		ClientSaveData.SaveNormalStoreInfo(beforeStoreInfo);
		return beforeStoreInfo;
	}

	/// <summary>
	/// Same steps as the NormalStoreInfo overload, applied to the item store (store id 2) and saved
	/// through SaveItemStoreInfo.
	/// </summary>
	private DSClientData.ItemStoreInfo updateStoreInfo(DSClientData.ItemStoreInfo beforeStoreInfo)
	{
		if (beforeStoreInfo == null)
		{
			beforeStoreInfo = new DSClientData.ItemStoreInfo();
		}
		int num = 2;
		StoreData storeData = TMonoSingleton<LogicDataManager>.Instance.StoreDataStorage.StoreDataDict[num];
		foreach (KeyValuePair<int, StoreProductData> item in TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict)
		{
			if (item.Value.store_id != num)
			{
				continue;
			}
			DSClientData.StoreProductInfo storeProductInfo = beforeStoreInfo.products.Find((DSClientData.StoreProductInfo x) => x.storeProductDataId == item.Key);
			if (storeProductInfo == null)
			{
				storeProductInfo = new DSClientData.StoreProductInfo();
				storeProductInfo.soldCount = 0;
				storeProductInfo.storeProductDataId = item.Key;
				beforeStoreInfo.products.Add(storeProductInfo);
				continue;
			}
			StockType stockType = (StockType)item.Value.stock_type;
			if (stockType == StockType.kDaily)
			{
				if (storeProductInfo.lastPurchaseTime < TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime)
				{
					storeProductInfo.soldCount = 0;
				}
			}
			else if (stockType == StockType.kMonthly && storeProductInfo.lastPurchaseTime < TMonoSingleton<ClientTimeManager>.Instance.CurrentMonthResetTime)
			{
				storeProductInfo.soldCount = 0;
			}
		}
		DateTime utcTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
		beforeStoreInfo.products.RemoveAll((DSClientData.StoreProductInfo x) => !TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict.TryGetValue(x.storeProductDataId, out StoreProductData value) || (value.end_time < utcTime || value.store_id != num));
		ClientSaveData.SaveItemStoreInfo(beforeStoreInfo);
		return beforeStoreInfo;
	}

	/// <summary>
	/// Charges the cost, logs it, grants the reward, updates the record, calls save and closes the
	/// popup. If the player cannot pay, a crystal shortfall opens the not-enough-crystal popup and
	/// closes this one. Any other shortfall only shows a tooltip, and the popup stays open.
	/// </summary>
	private void purchase(CostType costType, double cost, DSClientData.StoreProductInfo info, StoreProductData data, Action save)
	{
		if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost))
		{
			// The cost is taken off by adding its negative. The same negative amount is recorded
			// in the ConsumeCostData passed to ChangeCost.
			TMonoSingleton<UserManager>.Instance.AddCost(costType, 0.0 - cost);
			DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(costType), AnalyticsAction.Purchase_Product, (info != null) ? info.storeProductDataId.ToString() : string.Empty, cost);
			ConsumeCostData consumeCostData = default(ConsumeCostData);
			consumeCostData.type = costType;
			consumeCostData.cost = -cost;
			consumeCostData.description = "게임속도 팝업";
			consumeCostData.option = (info != null) ? info.storeProductDataId.ToString() : string.Empty;
			TMonoSingleton<UserManager>.Instance.ChangeCost(consumeCostData);
			RandomTableTargetData randomTableTargetData = new RandomTableTargetData();
			randomTableTargetData.target = data.type;
			randomTableTargetData.option = data.type_id;
			// For type 1, the reward grows with dungeon level: count *
			// (store_ads_gold_value/100)^(level-1). For example, with count 100, value 110 and
			// level 3, that is 100 * 1.1^2 = 121. At level 1 or below, the count stays 100.
			if (data.type == 1)
			{
				int level = TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().Level;
				double num = (double)TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.store_ads_gold_value * 0.01;
				double num2 = (level > 1) ? ((double)data.count * Math.Pow(num, level - 1)) : ((double)data.count);
				randomTableTargetData.count = num2;
			}
			else
			{
				randomTableTargetData.count = data.count;
			}
			TMonoSingleton<UserManager>.Instance.AddReward(randomTableTargetData, "게임속도 팝업");
			info.soldCount++;
			info.lastPurchaseTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
			// The save callback from checkPurchaseCrystal writes the item store, so the updated
			// soldCount and lastPurchaseTime are kept.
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
}
