/*
 * Draws one store product row from its saved purchase entry and its table row, picking the reward
 * icon, text and countdown by product type and the button label by stock type, and forwards
 * purchase presses to the owning store. The store sets the callback and then the product every
 * time the scroll list reuses this cell, so each bind overwrites what the previous product left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PelbeLor.Library;
using UnityEngine;
using UnityEngine.UI;

public class UIItemStoreCell : MonoBehaviour {
	[SerializeField]
	Image m_imageIcon;
	[SerializeField]
	Image m_imageReward;
	[SerializeField]
	List<Sprite> m_spriteCostType;
	[SerializeField]
	Text m_textName;
	[SerializeField]
	Text m_textDescription;
	[SerializeField]
	Text m_textTip;
	[SerializeField]
	CostButton m_costButton;
	[SerializeField]
	Image m_imageBackground;
	[SerializeField]
	GameObject m_objectTimer;
	[SerializeField]
	Text m_textTimer;

	private DSClientData.StoreProductInfo m_info;
	private StoreProductData m_data;
	private bool m_isPurchaseButtonDisabled;

	/// <summary>
	/// Set by the owning store; a press does nothing while it is null.
	/// </summary>
	private Action<DSClientData.StoreProductInfo> m_selectPurchaseButton;

	public void SetSelectPurchaseButtonEvent(Action<DSClientData.StoreProductInfo> selectPurchaseButton) {
		m_selectPurchaseButton = selectPurchaseButton;
	}

	/// <summary>
	/// The background comes from the store so that rows alternate.
	/// </summary>
	public void SetProductInfo(DSClientData.StoreProductInfo info, Sprite m_defaultBackgroundSprite) {
		m_imageBackground.sprite = m_defaultBackgroundSprite;
		m_info = info;
		m_data = LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict[info.storeProductDataId];

		m_imageIcon.sprite = Resources.Load<Sprite>(string.Format("Icon/{0}", m_data.icon));
		m_textName.text = LogicDataManager.Instance.StringBagStorage.GetString(m_data.name);

		// Type 1 shows the same level-scaled amount that the purchase grants, e.g. count 100 at
		// level 3 with a table value of 110 shows +121.
		if (m_data.type == 1) {
			CommonLogic.EnableSprite(m_imageReward, m_spriteCostType[m_data.type - 1], false);
			m_imageReward.rectTransform.sizeDelta = new Vector2(30.0f, 30.0f);

			int stageLevel = TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().Level;
			double goldValue = LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.store_ads_gold_value * 0.01;

			double resultCount = (stageLevel > 1) ? m_data.count * Math.Pow(goldValue, stageLevel - 1) : m_data.count;
			m_textDescription.text = string.Format("+{0}", CommonLogic.ConvertScalingNumber(resultCount, (CostType)m_data.type));

			m_textTimer.text = string.Empty;
			m_objectTimer.SetActive(false);
		} else if (m_data.type < m_spriteCostType.Count) {
			CommonLogic.EnableSprite(m_imageReward, m_spriteCostType[m_data.type - 1], false);
			m_imageReward.rectTransform.sizeDelta = new Vector2(30.0f, 30.0f);
			m_textDescription.text = string.Format("+{0}", CommonLogic.ConvertScalingNumber(m_data.count, (CostType)m_data.type));

			m_textTimer.text = string.Empty;
			m_objectTimer.SetActive(false);
		} else if (m_data.type == 12) {
			CommonLogic.DisableSprite(m_imageReward);
			m_imageReward.rectTransform.sizeDelta = Vector2.zero;

			var passiveData = LogicDataManager.Instance.PassiveDataStorage.PassiveDataDict[m_data.type_id];
			m_textDescription.text = LogicDataManager.Instance.StringBagStorage.GetString(passiveData.desc);

			var rewardPassiveInfo = TMonoSingleton<UserManager>.Instance.rewardPassiveInfoList.rewardPassiveInfoList.Find(x => x.passiveId == m_data.type_id);
			// Stopping the named coroutine first keeps a reused cell from running the countdown of
			// its previous product.
			StopCoroutine("timer");
			if (rewardPassiveInfo != null && rewardPassiveInfo.useExpiredTime) {
				StartCoroutine("timer", rewardPassiveInfo.expiredTime);
			} else {
				m_textTimer.text = string.Empty;
				m_objectTimer.SetActive(false);
			}
		} else if (m_data.type == 13) {
			// Type 13 has no reward icon, only the +count text.
			CommonLogic.DisableSprite(m_imageReward);
			m_imageReward.rectTransform.sizeDelta = Vector2.zero;

			m_textDescription.text = string.Format("+{0}", CommonLogic.ConvertScalingNumber(m_data.count, (CostType)m_data.type));

			m_textTimer.text = string.Empty;
			m_objectTimer.SetActive(false);
		}

		// Stock type 0 shows a plain purchase label; daily and monthly limits append
		// soldCount/stock, such as (1/3).
		var aStockType = (StockType)m_data.stock_type;
		if ((int)aStockType == 0) {
			m_textTip.text = string.Empty;
			m_costButton.SetName(LogicDataManager.Instance.StringBagStorage.GetString("ui_button_purchase"));
		} else if (aStockType == StockType.kDaily) {
			m_textTip.text = LogicDataManager.Instance.StringBagStorage.GetString("ui_productpurchaselimit_daily");
			m_costButton.SetName(string.Format("{0}({1}/{2})", LogicDataManager.Instance.StringBagStorage.GetString("ui_button_purchase"), info.soldCount, m_data.stock));
		} else if (aStockType == StockType.kMonthly) {
			m_textTip.text = LogicDataManager.Instance.StringBagStorage.GetString("ui_productpurchaselimit_monthly");
			m_costButton.SetName(string.Format("{0}({1}/{2})", LogicDataManager.Instance.StringBagStorage.GetString("ui_button_purchase"), info.soldCount, m_data.stock));
		}

		// Cost and click handler are rebound on every bind.
		m_costButton.SetCost((CostType)m_data.cost_type, m_data.cost_value);
		m_costButton.SetButton(OnClickPurchaseButton);
	}

	/// <summary>
	/// Recomputes the remaining time from the client UTC clock every frame and shows it as
	/// hh:mm:ss; once it is no longer positive the timer is cleared and hidden.
	/// </summary>
	private IEnumerator timer(DateTime expiredTime) {
		TimeSpan remainingEnableTime = expiredTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
		m_objectTimer.SetActive(true);

		while (remainingEnableTime.TotalSeconds > 0) {
			m_textTimer.text = string.Format("{0:00}:{1:00}:{2:00}", remainingEnableTime.Hours, remainingEnableTime.Minutes, remainingEnableTime.Seconds);

			remainingEnableTime = expiredTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
			yield return null;
		}
		m_textTimer.text = string.Empty;
		m_objectTimer.SetActive(false);
	}

	/// <summary>
	/// Sends the entry bound in SetProductInfo to the store's purchase handler.
	/// </summary>
	public void OnClickPurchaseButton() {
		if (m_selectPurchaseButton != null) {
			m_selectPurchaseButton(m_info);
		}
	}
}
