/*
 * Runs the item store tab: saved per-product purchase entries are merged with the open products of
 * store id 2, saved, and shown in a recycling scroll list whose cells call back here when their
 * purchase button is pressed. A press re-merges the state, checks the stock limit, may ask for
 * confirmation when a matching reward passive is already held, asks again for crystal costs, and
 * only then deducts the cost, grants the reward and stores the new sold count. m_storeInfo is the
 * one list shared by the cells, the purchase chain and the saves, so Initialize must run before
 * any cell is drawn.
 */
using System;
using PelbeLor.Library;
using UnityEngine;
using UnityEngine.UI;

public class UIItemStore : MonoBehaviour {
	[SerializeField]
	LoopVerticalScrollRect m_scrollRect;
	[SerializeField]
	Sprite m_spriteFirstCellBackground;
	[SerializeField]
	Sprite m_spriteSecondCellBackground;

	/// <summary>
	/// Merged store state; products[i] is what scroll cell i shows, so its count sets the list
	/// length.
	/// </summary>
	DSClientData.ItemStoreInfo m_storeInfo;

	public void Initialize() {
		m_storeInfo = updateStoreInfo(ClientSaveData.LoadItemStoreInfo());
		m_scrollRect.SetUpdateCellEvent(updateCell);
		m_scrollRect.prefabName = "ItemStore Cell";
		m_scrollRect.totalCount = m_storeInfo.products.Count;
		// With no products the scroll view is hidden instead of filled with zero cells.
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
	private DSClientData.ItemStoreInfo updateStoreInfo(DSClientData.ItemStoreInfo beforeStoreInfo) {
		if (beforeStoreInfo == null) {
			beforeStoreInfo = new DSClientData.ItemStoreInfo();
		}

		int storeType = 2;

		StoreData storeData = LogicDataManager.Instance.StoreDataStorage.StoreDataDict[storeType];

		foreach (var aData in LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict) {
			// Only open products of this store get an entry; a product seen for the first time
			// starts with soldCount 0.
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
						// this month's, below) gets soldCount 0 the next time this merge runs.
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

		ClientSaveData.SaveItemStoreInfo(beforeStoreInfo);

		return beforeStoreInfo;
	}

	public void RefreshScrollView() {
		m_scrollRect.totalCount = m_storeInfo.products.Count;
		m_scrollRect.RefreshCells();
	}

	/// <summary>
	/// Called by the scroll list per visible cell; indices 0, 2, 4 get the first background and 1,
	/// 3, 5 the second.
	/// </summary>
	private void updateCell(GameObject cellObject, int index) {
		var aCell = cellObject.GetComponent<UIItemStoreCell>();
		aCell.SetSelectPurchaseButtonEvent(selectPurchaseButton);
		aCell.SetProductInfo(m_storeInfo.products[index], index % 2 != 0 ? m_spriteSecondCellBackground : m_spriteFirstCellBackground);
	}

	private void selectPurchaseButton(DSClientData.StoreProductInfo info) {
		// Re-merging first applies any daily or monthly reset that has come due before the stock
		// check below.
		m_storeInfo = updateStoreInfo(m_storeInfo);
		var data = LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict[info.storeProductDataId];
		// stock 0 means no limit; with stock 3, a press once soldCount is 3 only shows the alert.
		if (data.stock != 0 && info.soldCount >= data.stock) {
			TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
				LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information")
				, LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_cannotpurchasemore")
				, null);
			return;
		}

		// For type 12 products, a held reward passive with the same id, or any fixed game-speed
		// passive when this passive targets 901, triggers a confirm popup where only button 1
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
		// Crystal costs get a spend-confirmation popup first; other cost types go straight to
		// purchase.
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
		// With enough balance the cost is deducted, logged to analytics and recorded through
		// ChangeCost before the reward is built.
		if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost)) {
			TMonoSingleton<UserManager>.Instance.AddCost(costType, -cost);
			DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(costType), AnalyticsAction.Purchase_Product, info == null ? string.Empty : info.storeProductDataId.ToString(), cost);

			var aData = new ConsumeCostData
			{
				type = costType,
				cost = -cost,
				description = "아이템상점 구매",
				option = info == null ? string.Empty : info.storeProductDataId.ToString(),
			};
			TMonoSingleton<UserManager>.Instance.ChangeCost(aData);

			RandomTableTargetData rewardCostInfo = new RandomTableTargetData();
			rewardCostInfo.target = data.type;
			rewardCostInfo.option = data.type_id;
			// Type 1 rewards scale with the normal dungeon level as count × (store_ads_gold_value
			// / 100)^(level − 1): value 110, level 3 and count 100 give 100 × 1.1² = 121, while
			// level 1 keeps 100; the cell shows the same amount.
			if (data.type == 1) {
				int stageLevel = TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().Level;
				double goldValue = LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.store_ads_gold_value * 0.01;

				double resultCount = (stageLevel > 1) ? data.count * Math.Pow(goldValue, stageLevel - 1) : data.count;
				rewardCostInfo.count = resultCount;
			} else {
				rewardCostInfo.count = data.count;
			}

			TMonoSingleton<UserManager>.Instance.AddReward(rewardCostInfo, "아이템상점");

			// Counting the sale on the shared entry and saving m_storeInfo keeps the limit across
			// restarts; the refresh redraws the sold/stock button text.
			info.soldCount++;
			info.lastPurchaseTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
			ClientSaveData.SaveItemStoreInfo(m_storeInfo);
			RefreshScrollView();
			DSGoogleAnalyticsV4Support.LogEvent(AnalyticsCategory.Purchase_ItemStore, info == null ? string.Empty : info.storeProductDataId.ToString(), 1);
		} else {
			// Missing crystals open their own popup; any other currency shows a tooltip message.
			if (costType == CostType.kCrystal) {
				TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
				return;
			}
			TooltipTextComponent.PlayCostNotEnoughMessage(costType);
		}
	}
}
