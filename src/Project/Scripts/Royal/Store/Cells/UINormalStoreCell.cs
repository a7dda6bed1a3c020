/*
 * Shows one normal-store product with its icon, name, reward line, purchase limit and either a
 * watch-ad button or a cost button. SetProductInfo looks up the product's table data, works out
 * whether its cooldown is still running and fills every label. Update then checks the cooldown
 * each frame against the client UTC clock. While it runs, the ad button is disabled and the
 * remaining time is shown; when it ends, the button is re-enabled and the checks stop. Pressing
 * the cost button plays a sound and passes the stored product info to the callback set with
 * SetSelectPurchaseButtonEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UINormalStoreCell : MonoBehaviour
{
    [SerializeField]
    private Image m_imageIcon;
    [SerializeField]
    private Image m_imageReward;
    [SerializeField]
    private List<Sprite> m_spriteCostType;
    [SerializeField]
    private Text m_textName;
    [SerializeField]
    private Text m_textDescription;
    [SerializeField]
    private Text m_textTip;
    [SerializeField]
    private Button m_buttonViewAd;
    [SerializeField]
    private Sprite m_spriteEnableButton;
    [SerializeField]
    private Sprite m_spriteDisableButton;
    [SerializeField]
    private Text m_textButton;
    [SerializeField]
    private GameObject m_objectCooltime;
    [SerializeField]
    private Text m_textCooltime;
    [SerializeField]
    private Image m_imageBackground;
    [SerializeField]
    private CostButton m_costButton;

    private DSClientData.StoreProductInfo m_info;
    private StoreProductData m_data;
    /// <summary>
    /// True while the cooldown runs; once it turns false Update does no further work for this
    /// product.
    /// </summary>
    private bool m_isPurchaseButtonDisabled;

    private Action<DSClientData.StoreProductInfo> m_selectPurchaseButton;

    public void SetSelectPurchaseButtonEvent(Action<DSClientData.StoreProductInfo> selectPurchaseButton)
    {
        m_selectPurchaseButton = selectPurchaseButton;
    }

    void Update()
    {
        // Nothing runs before SetProductInfo has stored a product.
        if (m_info != null)
        {
            if (m_isPurchaseButtonDisabled)
            {
                // Remaining time is the last purchase plus cost_cooltime seconds minus now; a
                // purchase at 10:00:00 with a 600-second cooldown, checked at 10:04:30, leaves 5
                // minutes 30 seconds.
                TimeSpan remainTimeSpan = m_info.lastPurchaseTime.AddSeconds(m_data.cost_cooltime) - TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
                if (remainTimeSpan.TotalSeconds > 0)
                {
                    // The button state is switched only on the first frame of a cooldown, while it
                    // is still interactable. A cooldown that was already running when
                    // SetProductInfo was called is first shown here.
                    if (m_buttonViewAd.interactable)
                    {
                        m_buttonViewAd.interactable = false;
                        m_buttonViewAd.image.sprite = m_spriteDisableButton;
                        m_objectCooltime.SetActive(true);
                    }

                    // Whole hours are folded into the minutes so the label stays minutes:seconds;
                    // 1 hour 5 minutes 9 seconds shows "65:09", and 4 minutes 30 seconds shows
                    // "04:30".
                    m_textCooltime.text = string.Format("{0:00}:{1:00}",
                        remainTimeSpan.Hours < 1 ? remainTimeSpan.Minutes : (remainTimeSpan.Hours * 60) + remainTimeSpan.Minutes,
                        remainTimeSpan.Seconds);
                }
                else if (remainTimeSpan.TotalSeconds <= 0)
                {
                    if (!m_buttonViewAd.interactable)
                    {
                        m_buttonViewAd.interactable = true;
                        m_buttonViewAd.image.sprite = m_spriteEnableButton;
                        m_objectCooltime.SetActive(false);
                    }

                    // Clearing the flag ends the per-frame checks until SetProductInfo finds a new
                    // cooldown.
                    m_isPurchaseButtonDisabled = false;
                }
            }
        }
    }

    /// <summary>
    /// The background sprite is chosen by the caller so the list can alternate cell backgrounds;
    /// the product id is looked up in the store product table.
    /// </summary>
    public void SetProductInfo(DSClientData.StoreProductInfo info, Sprite m_defaultBackgroundSprite)
    {
        m_imageBackground.sprite = m_defaultBackgroundSprite;

        m_info = info;
        m_data = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict[info.storeProductDataId];

        // 쿨타임 여부
        m_isPurchaseButtonDisabled = m_info.lastPurchaseTime.AddSeconds(m_data.cost_cooltime) > TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
        // Only the no-cooldown case resets the visuals here; the cooldown case is left to Update.
        if (!m_isPurchaseButtonDisabled)
        {
            m_objectCooltime.SetActive(false);
            m_buttonViewAd.interactable = true;
            m_buttonViewAd.image.sprite = m_spriteEnableButton;
        }

        // 아이콘 이미지 설정
        m_imageIcon.sprite = Resources.Load<Sprite>(string.Format("Icon/{0}", m_data.icon));

        // 상품 이름 설정
        m_textName.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(m_data.name);

        // 보상 타입에 따른 보상 이미지 처리 및 텍스트 설정
        if (m_data.type == 1)
        {
            // Type 1 uses the first cost-type sprite, and its amount grows with the normal dungeon
            // level.
            CommonLogic.EnableSprite(m_imageReward, m_spriteCostType[(int)m_data.type - 1], false, 1.0f, 1.0f);
            m_imageReward.rectTransform.sizeDelta = new Vector2(30.0f, 30.0f);
            
            int currentNormalDungeonLevel = TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().Level;
            double scaling = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.store_ads_gold_value * 0.01;
            // The amount is count times scaling raised to level minus 1, where scaling is
            // store_ads_gold_value / 100; count 100, value 110 and level 3 give 100 × 1.1² = 121.
            // At level 1 or lower the base count is shown.
            double amount = currentNormalDungeonLevel > 1 ? m_data.count * Math.Pow(scaling, currentNormalDungeonLevel - 1) : m_data.count;
            m_textDescription.text = string.Format("+{0}", CommonLogic.ConvertScalingNumber(amount, (CostType)m_data.type));
        }
        else if (m_data.type < m_spriteCostType.Count)
        {
            // Other types below the sprite list count use their own 1-based sprite and a fixed
            // count.
            CommonLogic.EnableSprite(m_imageReward, m_spriteCostType[(int)m_data.type - 1], false, 1.0f, 1.0f);
            m_imageReward.rectTransform.sizeDelta = new Vector2(30.0f, 30.0f);
            m_textDescription.text = string.Format("+{0}", CommonLogic.ConvertScalingNumber(m_data.count, (CostType)m_data.type));
        }
        else if (m_data.type == 12)
        {
            // Type 12 has no sprite, so the reward image is hidden and given zero size, and the
            // description comes from the passive table entry named by type_id.
            CommonLogic.DisableSprite(m_imageReward);
            m_imageReward.rectTransform.sizeDelta = Vector2.zero;
            var passiveData = TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[m_data.type_id];
            m_textDescription.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(passiveData.desc);
        }

        // 상품 구매 제한 설정
        StockType stockType = (StockType)m_data.stock_type;
        // Limited stock shows sold count over stock on both buttons, such as "(2/5)". Unlimited
        // stock shows no tip and no count.
        if (stockType == StockType.kUnlimit)
        {
            m_textTip.text = string.Empty;
            m_textButton.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("button_ads_view");
            m_costButton.SetName(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_button_purchase"));
        }
        else if (stockType == StockType.kDaily)
        {
            m_textTip.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_productpurchaselimit_daily");
            m_textButton.text = string.Format("{0}\n({1}/{2})",
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("button_ads_view"), info.soldCount, m_data.stock);
            m_costButton.SetName(string.Format("{0}({1}/{2})",
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_button_purchase"), info.soldCount, m_data.stock));
        }
        else if (stockType == StockType.kMonthly)
        {
            m_textTip.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_productpurchaselimit_monthly");
            m_textButton.text = string.Format("{0}\n({1}/{2})",
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("button_ads_view"), info.soldCount, m_data.stock);
            m_costButton.SetName(string.Format("{0}({1}/{2})",
                 TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_button_purchase"), info.soldCount, m_data.stock));
        }

        // 구매 버튼 설정
        CostType costType = (CostType)m_data.cost_type;
        // Ad products show only the watch-ad button. Every other cost type shows only the cost
        // button, whose price comes from cost_value and whose click goes to OnClickPurchaseButton.
        if (costType == CostType.kViewAD)
        {
            m_costButton.gameObject.SetActive(false);
            m_buttonViewAd.gameObject.SetActive(true);
        }
        else
        {
            m_buttonViewAd.gameObject.SetActive(false);
            m_costButton.SetCost(costType, m_data.cost_value);
            m_costButton.SetButton(OnClickPurchaseButton);
            m_costButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The callback gets the same StoreProductInfo object this cell holds, so changes the receiver
    /// makes to it show up here as well.
    /// </summary>
    public void OnClickPurchaseButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        if (m_selectPurchaseButton != null)
        {
            m_selectPurchaseButton(m_info);
        }
    }
}
