/*
 * Fills one crystal pack row with its icon, amount, bonus and localized price, and forwards clicks
 * to the store's callback. SetProductInfo rewrites every shown field each time the row is reused.
 */
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;
using System;

public class UICrystalStoreCell : MonoBehaviour
{
    [SerializeField] private Image m_imageIcon;
    [SerializeField] private Text m_textAmount;
    [SerializeField] private Text m_textDescription;
    [SerializeField] private Image m_imageBonusBackground;
    [SerializeField] private Text m_textBonus;
    [SerializeField] private Button m_button;
    [SerializeField] private Text m_textButton;
    [SerializeField] private Image m_imageBackground;

    private DSClientData.StoreProductInfo m_info;
    private StoreProductData m_data;

    private Action<DSClientData.StoreProductInfo> m_selectPurchaseButton;

    public void SetSelectPurchaseButtonEvent(Action<DSClientData.StoreProductInfo> selectPurchaseButton)
    {
        m_selectPurchaseButton = selectPurchaseButton;
    }

    public void SetProductInfo(DSClientData.StoreProductInfo info, Sprite m_defaultBackgroundSprite)
    {
        m_imageBackground.sprite = m_defaultBackgroundSprite;
        m_info = info;
        m_data = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict[info.storeProductDataId];

        m_imageIcon.sprite = Resources.Load<Sprite>(string.Format("Icon/{0}", m_data.icon));

        // With a positive count, the bonus is shown as a percentage of the base count and the
        // description lists both numbers; for example, count 100 and bonus_count 20 give "+20%".
        // Otherwise the bonus badge is hidden and its text cleared.
        if (m_data.count > 0)
        {
            m_textDescription.text = string.Format("{0} {1}<color=#AA901CFF> + {2}</color>",
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("currency_crystal"), m_data.count, m_data.bonus_count);
            m_imageBonusBackground.enabled = true;
            // The "n0" format rounds to a whole number with group separators.
            m_textBonus.text = string.Format("+{0}%", ((float)m_data.bonus_count / (float)m_data.count * 100f).ToString("n0"));
        }
        else
        {
            m_textDescription.text = string.Format("{0} {1}",
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("currency_crystal"), m_data.count);
            m_imageBonusBackground.enabled = false;
            m_textBonus.text = string.Empty;
        }
        
        // The large amount is the base plus the bonus, 120 in the example above, formatted as a
        // crystal amount.
        m_textAmount.text = CommonLogic.ConvertScalingNumber(m_data.bonus_count + m_data.count, CostType.kCrystal);

        // cost_value is the key to the IAP entry, which supplies the store product id used for the
        // price lookup.
        StoreIAPData iapData = TMonoSingleton<LogicDataManager>.Instance.StoreIAPDataStorage.StoreIAPDataDict[m_data.cost_value];
        string productId = iapData.GetProductID();
        UnityEngine.Purchasing.ProductMetadata metaData = TMonoSingleton<IAPManager>.Instance.GetMetaData(productId);

        // Without store metadata, the last saved price string is used; with it, the localized
        // price is shown and saved as a later fallback.
        if (metaData == null)
        {
            m_textButton.text = TMonoSingleton<IAPManager>.Instance.LoadPriceString(productId, iapData);
        }
        else
        {
            m_textButton.text = metaData.localizedPriceString;
            TMonoSingleton<IAPManager>.Instance.SavePriceString(productId, metaData.localizedPriceString);
        }
    }

    /// <summary>
    /// Plays the click sound even when no callback is set.
    /// </summary>
    public void OnClickPurchaseButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        if (m_selectPurchaseButton != null)
            m_selectPurchaseButton(m_info);
    }
}
