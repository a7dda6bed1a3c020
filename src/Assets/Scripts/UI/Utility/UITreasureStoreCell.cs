/*
 * Displays one row of the treasure shop list: either a treasure product with its price button, or
 * a summon entry with a price button or a free button. The parent list calls SetSelectedEvent and
 * then SetProduct or SetSummon for each row it fills, and Select forwards the stored product or
 * summon id to that handler. For a free summon still on cooldown, Update counts down to its
 * enableGachaTime and enables the free button when that time passes.
 */
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UITreasureStoreCell : MonoBehaviour
{
    [SerializeField]
    private Image m_imageBackground;

    [SerializeField]
    private Image m_treasureIcon;

    [SerializeField]
    private CostButton m_button;

    [SerializeField]
    private UnityEngine.UI.Button m_freeButton;

    [SerializeField]
    private UnityEngine.UI.Text m_textFreeButton;

    [SerializeField]
    private UnityEngine.UI.Text m_textName;

    [SerializeField]
    private UnityEngine.UI.Text m_textLevel;

    [SerializeField]
    private UnityEngine.UI.Text m_textDescription;

    /// <summary>
    /// Only the id that matches isProduct is used; Select picks between the two.
    /// </summary>
    private int m_productId;
    private int m_summonId;
    /// <summary>
    /// Points to the same entry object held in the store's summon list, and its enableGachaTime
    /// drives the countdown.
    /// </summary>
    private DSClientData.StoreSummonInfo m_summonInfo;
    private System.Action<int> m_selected;
    private bool isProduct;

    /// <summary>
    /// True only while a free summon is on cooldown. SetProduct and SetSummon clear it first, so a
    /// cell that is reused stops counting for an entry it no longer shows.
    /// </summary>
    private bool m_shouldUpdatingFreeTimer;

    public void SetSelectedEvent(System.Action<int> selected)
    {
        m_selected = selected;
    }

    /// <summary>
    /// The id and background are always set, but name, icon and price are filled only when the
    /// product's type is kTreasure.
    /// </summary>
    public void SetProduct(int productId, Sprite defaultCellBackground)
    {
        m_productId = productId;

        m_shouldUpdatingFreeTimer = false;

        isProduct = true;
        m_imageBackground.sprite = defaultCellBackground;

        var productData = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict[productId];

        var type = (CostType)productData.type;

        // 유물일 경우.
        if (type == CostType.kTreasure)
        {
            var treasureData = TMonoSingleton<LogicDataManager>.Instance.TreasureDataStorage.TreasureDataDict[productData.type_id];

            var passiveData = TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[treasureData.passive];
            var desc = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(passiveData.desc),
                              CommonLogic.GetCurrentPassiveOptionValue(passiveData, 1),
                              CommonLogic.GetCurrentPassiveConditionValue(passiveData, 1),
                              CommonLogic.GetCurrentPassiveTimeValue(passiveData, 1));

            setDescription(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(treasureData.name),
                            desc);

            setIcon(treasureData.icon);

            m_button.SetButton(Select);

            // Uses the same discount as the store applies when charging: a percentage and then a
            // flat amount off cost_value.
            double cost = productData.cost_value - productData.cost_value * TMonoSingleton<UserManager>.Instance.userPlayer.adjustPurchaseTreasureConsumptionRateValue * 0.01 - TMonoSingleton<UserManager>.Instance.userPlayer.adjustPurchaseTreasureConsumptionValue;
            m_button.SetCost((CostType)productData.cost_type, cost);
        }

        m_freeButton.gameObject.SetActive(false);
        m_button.gameObject.SetActive(true);
    }

    /// <summary>
    /// While counting, shows the time left under the free-summon label and keeps the free button
    /// disabled. At zero it stops counting, shows only the label and enables the button.
    /// </summary>
    void Update()
    {
        if (m_shouldUpdatingFreeTimer)
        {
            var timeSpan = m_summonInfo.enableGachaTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
            m_textFreeButton.text = string.Format("{0}\n({1:00}:{2:00}:{3:00})", 
                                                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_button_freegacha"),
                                                    timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            if(timeSpan.TotalSeconds <= 0)
            {
                // order에 의한 update 순서.
                m_shouldUpdatingFreeTimer = false;
                m_textFreeButton.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_button_freegacha");
            }

            m_freeButton.interactable = !m_shouldUpdatingFreeTimer;
        }
    }


    public void SetSummon(int summonId, DSClientData.StoreSummonInfo summonInfo, Sprite defaultCellBackground)
    {
        m_shouldUpdatingFreeTimer = false;

        isProduct = false;
        m_imageBackground.sprite = defaultCellBackground;

        m_summonId = summonId;
        m_summonInfo = summonInfo;

        var summonData = TMonoSingleton<LogicDataManager>.Instance.StoreSummonDataStorage.StoreSummonDataDict[summonId];

        var productData = TMonoSingleton<LogicDataManager>.Instance.RandomTableDataStorage.RandomTableDataDict[summonData.product];

        // 아이콘 등은 summonData의 정보.
        setIcon(summonData.icon);

        // 각종 설명은 summonData의 정보.
        setDescription(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(summonData.name),
            TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(summonData.desc));
        
        if (summonData.bonus_product != 0)
        {
            var bonusData = TMonoSingleton<LogicDataManager>.Instance.RandomTableDataStorage.RandomTableDataDict[summonData.bonus_product];
        }

        // 무료 소환의 경우.
        if (summonData.free_able == 1)
        {
            // The countdown runs only if the free use is still in the future.
            m_shouldUpdatingFreeTimer = (summonInfo.enableGachaTime > TMonoSingleton<ClientTimeManager>.Instance.UtcTime);

            m_button.gameObject.SetActive(false);
            m_freeButton.gameObject.SetActive(true);
        }
        else
        {
            m_button.SetButton(Select);
            m_button.SetCost((CostType)summonData.cost_type, summonData.cost_value);

            m_button.gameObject.SetActive(true);
            m_freeButton.gameObject.SetActive(false);
        }
    }

    private void setIcon(string iconName)
    {
        // Icons load by name from the Resources folder under Icon/.
        m_treasureIcon.sprite = Resources.Load<Sprite>(string.Format("Icon/{0}", iconName));
    }

    private void setDescription(string name, string description)
    {
        m_textName.text = name;
        m_textDescription.text = description;
        // The level text is set to Lv.1 whatever the entry is.
        m_textLevel.text = "Lv.1";
    }

    /// <summary>
    /// Nothing happens if no handler has been set.
    /// </summary>
    public void Select()
    {
        if (m_selected != null)
        {
            if (isProduct)
            {
                m_selected(m_productId);
            }
            else
            {
                m_selected(m_summonId);
            }
        }
    }
}
