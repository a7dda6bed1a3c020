/*
 * Shows a popup offering one store product, bought by watching a rewarded ad, with a cooldown
 * timer on its button. DrawPopup must run first. It refreshes and saves the NormalStoreInfo, reads
 * the product id from global values and restarts the checkButton1Timer coroutine. The timer and
 * the click handler both look up the product's StoreProductData and StoreProductInfo by that id. A
 * successful ad grants the reward, records the sale time that drives the cooldown and saves the
 * store info.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;
using DSClientData;

public class UIPurchaseAttackBuffPopup : UIPopupBase
{
    [SerializeField] private Text m_textButton1 = null;
    [SerializeField] private Text m_textButton1_1 = null;
    [SerializeField] private Button m_button1 = null;
    [SerializeField] private Sprite m_spriteEnableButton1 = null;
    [SerializeField] private Sprite m_spriteDisableButton1 = null;
    [SerializeField] private Text m_textButton1Timer = null;
    [SerializeField] private GameObject m_objectButton1Timer = null;

    /// <summary>
    /// Store product id read from GlobalValueData.popup_atkup_button_1 in DrawPopup.
    /// </summary>
    private int m_productId_1;
    /// <summary>
    /// Purchase state for store type 1 products, saved again after every ad reward.
    /// </summary>
    private NormalStoreInfo m_normalStoreInfo;

    public UIPurchaseAttackBuffPopup()
    {
    }

    public override UIPopupType GetPopupType()
    {
        return UIPopupType.kPurchaseAttackBuff;
    }

    public override void EnablePopup()
    {
        ADManager.Instance.ShowBottomBanner();
    }

    public override void DisablePopup()
    {
        ADManager.Instance.HideBottomBanner();
    }

    public void DrawPopup()
    {
        m_normalStoreInfo = this.updateStoreInfo(ClientSaveData.LoadNormalStoreInfo());
        this.m_textButton1.text = LogicDataManager.Instance.StringBagStorage.GetString("popup_atkup_button1");
        this.m_textButton1_1.text = LogicDataManager.Instance.StringBagStorage.GetString("popup_button1_1");
        m_productId_1 = (int)LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.popup_atkup_button_1;

        // Stopping by name first keeps a single timer coroutine running when DrawPopup is called
        // again.
        StopCoroutine("checkButton1Timer");
        StartCoroutine("checkButton1Timer");
    }

    /// <summary>
    /// Each frame, the remaining cooldown is lastPurchaseTime plus cost_cooltime seconds minus the
    /// current UTC time. The button stays disabled while this is positive and is re-enabled once it
    /// is not. The coroutine exits without touching the button if the product has no
    /// StoreProductInfo.
    /// </summary>
    private IEnumerator checkButton1Timer()
    {
        StoreProductData data = LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict[m_productId_1];
        StoreProductInfo info = m_normalStoreInfo.products.Find(x => x.storeProductDataId == m_productId_1);
        if (info == null) yield break;
        System.TimeSpan remainingEnableTime = info.lastPurchaseTime.AddSeconds(data.cost_cooltime) - ClientTimeManager.Instance.UtcTime;
        if (remainingEnableTime.TotalSeconds > 0)
        {
            this.m_objectButton1Timer.SetActive(true);
            CommonLogic.EnableSprite(this.m_button1.image, this.m_spriteDisableButton1, false, 1, 1);
            this.m_button1.enabled = false;
        }
        while (remainingEnableTime.TotalSeconds > 0)
        {
            // Minutes absorb whole hours, so 1h 5m 9s shows as 65:09. The text is written before
            // the remaining time is recomputed, and the loop ends once that time is no longer
            // positive.
            this.m_textButton1Timer.text = string.Format("{0:00}:{1:00}", 
                (remainingEnableTime.Hours < 1 ? remainingEnableTime.Minutes : remainingEnableTime.Hours * 60 + remainingEnableTime.Minutes), 
                remainingEnableTime.Seconds);
            remainingEnableTime = info.lastPurchaseTime.AddSeconds(data.cost_cooltime) - ClientTimeManager.Instance.UtcTime;
            yield return null;
        }
        this.m_objectButton1Timer.SetActive(false);
        CommonLogic.EnableSprite(this.m_button1.image, this.m_spriteEnableButton1, false, 1, 1);
        this.m_button1.enabled = true;
    }

    public void CancelButtonClicked()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        this.buttonClickEvent(0, true);
    }


    public void OnClickButton1()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        StoreProductData data = LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict[m_productId_1];
        StoreProductInfo info = m_normalStoreInfo.products.Find(x => x.storeProductDataId == m_productId_1);
        if (info == null) return;

        // A stock of 0 means no limit; otherwise a soldCount at or above stock blocks the purchase
        // with an alert.
        if (data.stock != 0 && info.soldCount >= data.stock)
        {
            UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"), LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_cannotpurchasemore"));
            return;
        }

        // A reward-owned passive with the same id, or any kGameSpeed_Fix passive when the
        // product's passive has target_type 901, requires confirmation with button 1 before
        // purchaseButton1 runs.
        if(data.type == (int)CostType.kPassive)
        {
            PassiveData passiveData = LogicDataManager.Instance.PassiveDataStorage.PassiveDataDict[data.type_id];
            List<Passive> inventoryPassive = UserManager.Instance.userPlayer.userPassive.GetPassives(PassiveOwnerType.kReward);
            bool isGameSpeedBuff = passiveData.target_type == 901;
            Passive findPassive = inventoryPassive.Find(x => (isGameSpeedBuff && x.targetType == PassiveTargetType.kGameSpeed_Fix) || x.id == data.type_id);
            if (findPassive != null)
            {
                PopupViewDelegate popupViewDelegate = new PopupViewDelegate();
                popupViewDelegate.ButtonClicked += (index) =>
                {
                    if (index == 1)
                    {
                        purchaseButton1(data, info);
                    }
                };
                UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information")
                    , LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_gamespeed_buy"), popupViewDelegate, true);
                return;
            }
        }

        purchaseButton1(data, info);
    }

    /// <summary>
    /// Only kViewAD cost is handled, and other cost types do nothing. After a successful ad, the
    /// reward is granted and soldCount and lastPurchaseTime are saved. The game UI's store tab and
    /// buff timer are refreshed, and the popup reports button 0. An alert follows, worded by
    /// whether an ad skip ticket was used.
    /// </summary>
    private void purchaseButton1(StoreProductData data, StoreProductInfo info)
    {
        CostType costType = (CostType)data.cost_type;
        if (costType == CostType.kViewAD)
        {
            UIIndicator.Display(true);    // #.광고 버튼 클릭..
            ADManager.Instance.ShowRewardVideo((bool s, bool useADSkipTicket) =>
            {
                UIIndicator.Display(false);
                if (s)
                {
                    RandomTableTargetData targetData = new RandomTableTargetData();
                    targetData.target = data.type;
                    targetData.option = data.type_id;
                    targetData.count = data.count;
                    UserManager.Instance.AddReward(targetData, "공격버프 팝업");

                    info.soldCount += 1;
                    info.lastPurchaseTime = ClientTimeManager.Instance.UtcTime;
                    ClientSaveData.SaveNormalStoreInfo(m_normalStoreInfo);

                    UIGame ui = UIManager.Instance.GetUI(UIType.kGame) as UIGame;
                    if (null != ui)
                    {
                        if (ui.GetMainStoreView().gameObject.activeSelf)
                        {
                            ui.GetMainStoreView().TabRefresh();
                        }
                        ui.CheckTopMenuBuffIconTimer();
                    }

                    buttonClickEvent(0, true);
                    UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_title_ads_reward"), 
                        !useADSkipTicket ? LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_ads_reward") : 
                        LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_adsbox_ticket"));
                }
            }, "상단 공격력 버프 광고");
        }
    }

    /// <summary>
    /// Aligns saved store info with product data for store type 1, starting from an empty info when
    /// given null. It adds a zero-count entry for each new product. It resets soldCount for daily
    /// or monthly stock when the last purchase predates the current reset time. It removes entries
    /// whose data is gone, has ended or belongs to another store. The result is saved before it is
    /// returned.
    /// </summary>
    private NormalStoreInfo updateStoreInfo(NormalStoreInfo beforeStoreInfo)
    {
        if (beforeStoreInfo == null)
        {
            beforeStoreInfo = new NormalStoreInfo();
        }

        int storeType = 1;
        StoreData storeData = LogicDataManager.Instance.StoreDataStorage.StoreDataDict[storeType];
        foreach (var aData in LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict)
        {
            if (aData.Value.store_id == storeType)
            {
                StoreProductInfo info = beforeStoreInfo.products.Find(x => x.storeProductDataId == aData.Key);
                if (info == null)
                {
                    info = new StoreProductInfo();
                    info.soldCount = 0;
                    info.storeProductDataId = aData.Key;
                    beforeStoreInfo.products.Add(info);
                }
                else
                {
                    StockType stockType = (StockType)aData.Value.stock_type;
                    if (stockType == StockType.kDaily)
                    {
                        if (info.lastPurchaseTime < ClientTimeManager.Instance.TodayResetTime)
                        {
                            info.soldCount = 0;
                        }
                    }
                    else if (stockType == StockType.kMonthly)
                    {
                        if (info.lastPurchaseTime < ClientTimeManager.Instance.CurrentMonthResetTime)
                        {
                            info.soldCount = 0;
                        }
                    }
                }
            }
        }

        System.DateTime utcTime = ClientTimeManager.Instance.UtcTime;
        beforeStoreInfo.products.RemoveAll(x =>
        {
            StoreProductData productData;
            return !LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict.TryGetValue(x.storeProductDataId, out productData) ||
                productData.end_time < utcTime || productData.store_id != storeType;
        });
        ClientSaveData.SaveNormalStoreInfo(beforeStoreInfo);
        return beforeStoreInfo;
    }
}
