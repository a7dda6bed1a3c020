/*
 * Shows one in-app package with its icon, name, description, price and purchase-limit text.
 * SetProductInfo resolves the package data, then its IAP entry, and takes the price from the IAP
 * manager's live metadata when available, saving that price. Otherwise it uses a previously saved
 * price string. OnClickPurchaseButton plays a sound and passes the stored product info to the
 * callback set with SetSelectPurchaseButtonEvent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using PelbeLor.Library;

public class UIPackageStoreCell : MonoBehaviour
{
    [SerializeField]
    private Image m_imageIcon;
    [SerializeField]
    private Text m_textName;
    [SerializeField]
    private Text m_textDescription;
    [SerializeField]
    private Text m_textTip;
    [SerializeField]
    private Button m_button;
    [SerializeField]
    private Text m_textButton;
    [SerializeField]
    private Image m_imageBackground;

    private DSClientData.StoreProductInfo m_info;
    private StorePackageData m_data;

    private Action<DSClientData.StoreProductInfo> m_selectPurchaseButton;

    public void SetSelectPurchaseButtonEvent(Action<DSClientData.StoreProductInfo> selectPurchaseButton)
    {
        m_selectPurchaseButton = selectPurchaseButton;
    }

    public void SetProductInfo(DSClientData.StoreProductInfo info, Sprite m_defaultBackgroundSprite)
    {
        m_imageBackground.sprite = m_defaultBackgroundSprite;

        m_info = info;
        // The package is found by storeProductDataId; its iap_id then links to the IAP table entry
        // that supplies the store product id.
        m_data = TMonoSingleton<LogicDataManager>.Instance.StorePackageDataStorage.StorePackageDataDict[info.storeProductDataId];

        // 아이콘 이미지 설정
        m_imageIcon.sprite = Resources.Load<Sprite>(string.Format("Icon/{0}", m_data.icon));

        // 상품 이름, 설명 설정
        m_textName.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(m_data.name);
        m_textDescription.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(m_data.desc);

        // 상품 구매 제한 설정
        StoreIAPData storeIAPData = TMonoSingleton<LogicDataManager>.Instance.StoreIAPDataStorage.StoreIAPDataDict[m_data.iap_id];
        var stockType = (StockType)m_data.buy_type;

        string productId = storeIAPData.GetProductID();
        var metadata = TMonoSingleton<IAPManager>.Instance.GetMetaData(productId);
        string priceText = string.Empty;
        // Without store metadata the price comes from LoadPriceString. When metadata exists, its
        // localized price is shown and saved so it can serve later as that fallback.
        if (metadata == null)
        {
            priceText = TMonoSingleton<IAPManager>.Instance.LoadPriceString(productId, storeIAPData);
        }
        else
        {
            // 상품 가격 textKR 설정
            priceText = metadata.localizedPriceString;
            TMonoSingleton<IAPManager>.Instance.SavePriceString(productId, metadata.localizedPriceString);
        }
        // Limited packages show the price with sold count over buy_value beneath it, such as
        // "(1/3)", and kDays uses the special-limit tip. Unlimited packages show the price only,
        // and any other stock type leaves the tip and button text unchanged.
        if (stockType == StockType.kUnlimit)
        {
            m_textTip.text = string.Empty;
            m_textButton.text = priceText;
        }
        else if (stockType == StockType.kDaily)
        {
            m_textTip.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_productpurchaselimit_daily");
            m_textButton.text = string.Format("{0}\n({1}/{2})",
                priceText,
                info.soldCount,
                m_data.buy_value);
        }
        else if (stockType == StockType.kMonthly)
        {
            m_textTip.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_productpurchaselimit_monthly");
            m_textButton.text = string.Format("{0}\n({1}/{2})",
                priceText,
                info.soldCount,
                m_data.buy_value);
        }
        else if (stockType == StockType.kDays)
        {
            m_textTip.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_productpurchaselimit_special");
            m_textButton.text = string.Format("{0}\n({1}/{2})",
                priceText,
                info.soldCount,
                m_data.buy_value);
        }
    }

    public void OnClickPurchaseButton()
    {
        // The callback gets the cell's own StoreProductInfo object, which the store list also
        // holds, so the receiver can update the purchase record directly.
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        if (m_selectPurchaseButton != null)
        {
            m_selectPurchaseButton(m_info);
        }
    }
}
