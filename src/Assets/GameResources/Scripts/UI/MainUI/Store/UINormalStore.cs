/*
 * Runs the normal store tab with the same merge-and-purchase flow as the item store, but for store
 * id 1 and with an extra path for ad-paid products. Saved purchase entries are merged with the
 * open products of store 1, saved, and shown in a recycling list; a press checks stock, an
 * optional held-passive confirmation and a crystal confirmation, then either plays a reward video
 * or deducts the cost. Both paths end in giveProducts, which grants the reward, counts and saves
 * the sale, redraws the list and may update the game UI's buff icon timer.
 */
using System;
using PelbeLor.Library;
using UnityEngine;
using UnityEngine.UI;

public class UINormalStore : MonoBehaviour {
	[SerializeField]
	LoopVerticalScrollRect m_scrollRect;
	[SerializeField]
	Sprite m_spriteFirstCellBackground;
	[SerializeField]
	Sprite m_spriteSecondCellBackground;

	/// <summary>
	/// Merged store state; products[i] feeds scroll cell i and is the object giveProducts updates.
	/// </summary>
	DSClientData.NormalStoreInfo m_storeInfo;

	public void Initialize() {
		m_storeInfo = updateStoreInfo(ClientSaveData.LoadNormalStoreInfo());
		m_scrollRect.SetUpdateCellEvent(updateCell);
		m_scrollRect.prefabName = "NormalStore Cell";
		m_scrollRect.totalCount = m_storeInfo.products.Count;
		// With no products the scroll view is hidden rather than refilled.
		if (m_scrollRect.totalCount > 0) {
			m_scrollRect.gameObject.SetActive(true);
			m_scrollRect.RefillCells();
		} else {
			m_scrollRect.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Returns the given saved state brought in line with the product table, creating it when null,
	/// and saves it before returning.
	/// </summary>
	private DSClientData.NormalStoreInfo updateStoreInfo(DSClientData.NormalStoreInfo beforeStoreInfo) {
		if (beforeStoreInfo == null) {
			beforeStoreInfo = new DSClientData.NormalStoreInfo();
		}

		int storeType = 1;

		StoreData storeData = LogicDataManager.Instance.StoreDataStorage.StoreDataDict[storeType];

		foreach (var aData in LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict) {
			// Only open products of store 1 get an entry; a new product starts at soldCount 0.
			if (aData.Value.store_id == storeType && aData.Value.open == 1) {
				var beforeInfo = beforeStoreInfo.products.Find(x => x.storeProductDataId == aData.Key);
				if (beforeInfo == null) {
					beforeInfo = new DSClientData.StoreProductInfo();
					beforeInfo.soldCount = 0;
					beforeInfo.storeProductDataId = aData.Key;

					beforeStoreInfo.products.Add(beforeInfo);
				} else {
					StockType aStockType = (StockType)aData.Value.stock_type;
					if (aStockType == StockType.kDaily) {
						// Limits reset lazily: an entry last bought before today's reset time (or
						// this month's, below) gets soldCount 0 on the next merge.
						if (beforeInfo.lastPurchaseTime < TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime) {
							beforeInfo.soldCount = 0;
						}
					} else if (aStockType == StockType.kMonthly) {
						if (beforeInfo.lastPurchaseTime < TMonoSingleton<ClientTimeManager>.Instance.CurrentMonthResetTime) {
							beforeInfo.soldCount = 0;
						}
					}
				}
			}
		}

		var curTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
		// Drops entries whose product is gone from the table, is past its end_time, belongs to
		// another store or is closed.
		beforeStoreInfo.products.RemoveAll(x => {
			StoreProductData aData;
			if (!LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict.TryGetValue(x.storeProductDataId, out aData)) {
				return true;
			}

			if (aData.end_time < curTime || aData.store_id != storeType || aData.open == 0) {
				return true;
			}

			return false;
		});

		ClientSaveData.SaveNormalStoreInfo(beforeStoreInfo);

		return beforeStoreInfo;
	}

	public void RefreshScrollView() {
		m_scrollRect.totalCount = m_storeInfo.products.Count;
		m_scrollRect.RefreshCells();
	}

	/// <summary>
	/// Index 0, 2, 4 use the first background and 1, 3, 5 the second.
	/// </summary>
	private void updateCell(GameObject cellObject, int index) {
		var aCell = cellObject.GetComponent<UINormalStoreCell>();
		aCell.SetSelectPurchaseButtonEvent(selectPurchaseButton);
		aCell.SetProductInfo(m_storeInfo.products[index], index % 2 != 0 ? m_spriteSecondCellBackground : m_spriteFirstCellBackground);
	}

	private void selectPurchaseButton(DSClientData.StoreProductInfo info) {
		// Re-merging first applies any reset that has come due before the stock check.
		m_storeInfo = updateStoreInfo(m_storeInfo);
		var data = LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict[info.storeProductDataId];
		// stock 0 means no limit; with stock 5, a press once soldCount is 5 only shows the alert.
		if (data.stock != 0 && info.soldCount >= data.stock) {
			TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
				LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information")
				, LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_cannotpurchasemore")
				, null);
			return;
		}

		// For type 12 products, a held reward passive with the same id, or any fixed game-speed
		// passive when this passive targets 901, asks for confirmation and only button 1
		// continues.
		if (data.type == 12) {
			var passiveData = LogicDataManager.Instance.PassiveDataStorage.PassiveDataDict[data.type_id];

			var rewardPassives = TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveOwnerType.kReward);
			var isGameSpeedBuff = passiveData.target_type == 901; // 속도상승 패시브
			var usingPassive = rewardPassives.Find(x => {
				if (isGameSpeedBuff && x.targetType==PassiveTargetType.kGameSpeed_Fix) {
					return true;
				}
				return x.id == data.type_id;
			} );
			if (usingPassive != null) {
				var popupView = new PopupViewDelegate();
				popupView.ButtonClicked += (index) => {
					if (index == 1) {
						checkPurchaseCrystal(data, info);
					}
				};
				TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
					LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information")
					, LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_gamespeed_buy")
					, popupView
					, true);
				return;
			}
		}

		checkPurchaseCrystal(data, info);
	}

	private void checkPurchaseCrystal(StoreProductData data, DSClientData.StoreProductInfo info) {
		var costType = (CostType)data.cost_type;
		double cost = data.cost_value;
		// Crystal costs get a spend-confirmation popup; other cost types go straight to purchase.
		if (costType == CostType.kCrystal) {
			PopupViewDelegate popupView = new PopupViewDelegate();
			popupView.ButtonClicked += (index) => {
				if (index == 1) {
					purchase(costType, cost, info, data);
				}
			};
			TMonoSingleton<UIManager>.Instance.PopupController.DisplaySellPopup(
				LogicDataManager.Instance.StringBagStorage.GetString("popup_title_gem_use")
				, LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_purchasestoreitem")
				, false
				, CostType.kGold
				, 0.0
				, true
				, costType
				, cost
				, popupView);
			return;
		}
		purchase(costType, cost, info, data);
	}

	private void purchase(CostType costType, double cost, DSClientData.StoreProductInfo info, StoreProductData data) {
		// Ad-paid products deduct nothing: the indicator is shown while the reward video runs, the
		// reward is given only when the callback reports success, and the popup text depends on
		// whether a skip ticket was used.
		if (costType == CostType.kViewAD) {
			UIIndicator.Display(true);
			TMonoSingleton<ADManager>.Instance.ShowRewardVideo((s, useADSkipTicket) => {
				UIIndicator.Display(false);
				if (s) {
					giveProducts(data, info);
					TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
						LogicDataManager.Instance.StringBagStorage.GetString("popup_title_ads_reward"),
						(useADSkipTicket == false) ? LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_ads_reward") : LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_adsbox_ticket"),
						null);
				}
			}, string.Format("{0}(일반상점)", (info == null) ? string.Empty : info.storeProductDataId.ToString()) );
		} else if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost)) {
			TMonoSingleton<UserManager>.Instance.AddCost(costType, -cost);
			var aData = new ConsumeCostData
			{
				type = costType,
				cost = -cost,
				description = "일반상점 구매",
				option = info == null ? string.Empty : info.storeProductDataId.ToString(),
			};
			TMonoSingleton<UserManager>.Instance.ChangeCost(aData);

			giveProducts(data, info);
		} else {
			// Missing crystals open their own popup; any other currency shows a tooltip message.
			if (costType == CostType.kCrystal) {
				TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
				return;
			}
			TooltipTextComponent.PlayCostNotEnoughMessage(costType);
		}
	}

	/// <summary>
	/// Grants the reward, then counts and saves the sale on the shared entry and redraws the list
	/// so the sold/stock label updates.
	/// </summary>
	private void giveProducts(StoreProductData data, DSClientData.StoreProductInfo info) {
		RandomTableTargetData rewardCostInfo = new RandomTableTargetData();
		rewardCostInfo.target = data.type;
		rewardCostInfo.option = data.type_id;
		// Type 1 rewards scale with the normal dungeon level as count × (store_ads_gold_value /
		// 100)^(level − 1): value 110, level 3 and count 100 give 121; level 1 keeps the table
		// count.
		if (data.type == 1) {
			int stageLevel = TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().Level;
			double goldValue = LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.store_ads_gold_value * 0.01;

			double resultCount = (stageLevel > 1) ? data.count * Math.Pow(goldValue, stageLevel - 1) : data.count;
			rewardCostInfo.count = resultCount;
		} else {
			rewardCostInfo.count = data.count;
		}

		TMonoSingleton<UserManager>.Instance.AddReward(rewardCostInfo, "일반상점");

		// Time of sale drives the lazy daily or monthly reset in updateStoreInfo.
		info.soldCount++;
		info.lastPurchaseTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
		ClientSaveData.SaveNormalStoreInfo(m_storeInfo);
		RefreshScrollView();
		// Only the two products whose ids match popup_atkup_button_1 or popup_hpup_button_1 also
		// refresh the game UI's top-menu buff icon timer, when that UI is an UIGame.
		if (info.storeProductDataId == LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.popup_atkup_button_1
			|| info.storeProductDataId == LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.popup_hpup_button_1) {
			var aGameUI = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
			if (null != aGameUI) {
				aGameUI.CheckTopMenuBuffIconTimer();
			}
		}
	}
}
