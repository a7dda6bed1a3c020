/*
 * Fills one buff store row from a saved product entry and its table data, and reports purchase
 * clicks back to the store through a callback. The store sets the callback and then calls
 * SetProductInfo each time the row is reused, so every shown field is rewritten on each call.
 */
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;
using System;

public class UIBuffStoreCell : MonoBehaviour
{
    public Image m_imageIcon;
    [SerializeField] private Text m_textName;
    [SerializeField] private Text m_textDescription;
    [SerializeField] private Text m_textTip;
    [SerializeField] private CostButton m_costButton;
    [SerializeField] private Text m_textMax;
    [SerializeField] private Image m_imageBackground;

    private DSClientData.StoreProductInfo m_info;
    private StoreProductData m_data;

    private bool m_isPurchaseButtonDisabled;

    private Action<DSClientData.StoreProductInfo, UIBuffStoreCell> m_selectPurchaseButton;

    public void SetSelectPurchaseButtonEvent(Action<DSClientData.StoreProductInfo, UIBuffStoreCell> selectPurchaseButton)
    {
        m_selectPurchaseButton = selectPurchaseButton;
    }

    /// <summary>
    /// The level is the sold count; the name, description, tip and button are derived from it and
    /// from the passive data for the product's type_id.
    /// </summary>
    public void SetProductInfo(DSClientData.StoreProductInfo info, Sprite m_defaultBackgroundSprite)
    {
        m_imageBackground.sprite = m_defaultBackgroundSprite;
        m_info = info;
        m_data = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict[info.storeProductDataId];

        m_imageIcon.sprite = Resources.Load<Sprite>(string.Format("Icon/{0}", m_data.icon));
        m_textName.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(m_data.name);
        PassiveData passiveData = TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[m_data.type_id];
        m_textDescription.text = string.Format(
            TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(passiveData.desc),
            CommonLogic.GetCurrentPassiveOptionValue(passiveData, info.soldCount),
            CommonLogic.GetCurrentPassiveConditionValue(passiveData, info.soldCount),
            CommonLogic.GetCurrentPassiveTimeValue(passiveData, info.soldCount)
            );
        // Shows the level over the larger of stock and max_level; for example, 3 sold with stock 0
        // and max_level 10 reads "Lv.3/10", with the maximum in smaller text.
        m_textTip.text = string.Format("Lv.{0}/<size=12>{1}</size>", info.soldCount, Math.Max(m_data.stock, passiveData.max_level));
        // At or past max_level the cost button is hidden and the max label is shown instead.
        if (info.soldCount >= passiveData.max_level)
        {
            m_costButton.gameObject.SetActive(false);
            m_textMax.gameObject.SetActive(true);
        }
        else
        {
            m_textMax.gameObject.SetActive(false);

            // The button shows the gain from the next purchase. A first buy shows the full option
            // value at level 1; later buys show the difference between the next and current level,
            // so values of 15 and 10 show "+5".
            if (info.soldCount == 0)
            {
                m_costButton.SetName(string.Format("+{0}", CommonLogic.GetCurrentPassiveOptionValue(passiveData, info.soldCount + 1)));
            }
            else
            {
                m_costButton.SetName(string.Format("+{0}",
                    CommonLogic.GetCurrentPassiveOptionValue(passiveData, info.soldCount + 1) -
                    CommonLogic.GetCurrentPassiveOptionValue(passiveData, info.soldCount)));
            }
            m_costButton.SetCost((CostType)m_data.cost_type, m_data.cost_value);
            // Each call rebinds the click handler for this row.
            m_costButton.SetButton(OnClickPurchaseButton);
            m_costButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Passes this row's entry and the row itself, which the store uses to place the level-up
    /// effect.
    /// </summary>
    public void OnClickPurchaseButton()
    {
        if (m_selectPurchaseButton != null)
            m_selectPurchaseButton(m_info, this);
    }
}
