/*
 * Shows the revive entry for one dead creature. SetDiedCreature fills the portrait, grade and
 * price and remembers the creature. OnClickButton picks the price again and opens a confirmation
 * popup; on OK, the popup's callback charges the cost and resets the creature's revive timer. The
 * pricing rule is the same in both places: one revive ticket if the user has any, otherwise the
 * creature's own cost type and amount. SetDiedCreature must run before a click, because the
 * callback reads the stored creature.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using PelbeLor.Library;

public class UIDiedCreature : MonoBehaviour
{
    [SerializeField]
    private Image m_imagePortrait;

    [SerializeField]
    private Text m_textReviveTime;

    [SerializeField]
    private Image m_imageCurrencyType;

    [SerializeField]
    private Image m_imageGrade;

    [SerializeField]
    private List<Sprite> m_spriteListGrade;

    [SerializeField]
    private Text m_textCost;

    [SerializeField]
    private List<Sprite> m_spriteListCurrencyType;

    [SerializeField]
    private Sprite m_spriteReviveTicket;

    public static event Action<IReviveableCreature> CreatureRevived;

    private IReviveableCreature m_currentCreature;

    public void SetDiedCreature(IReviveableCreature creature)
    {
        CreatureType creatureType = creature.GetCreatureType();
        UInt64 instanceId = creature.GetCreatureInstanceId();

        // Stored before the type check, so non-pet creatures are remembered too, even though only
        // pets get their portrait, price and grade filled in.
        m_currentCreature = creature;

        if (creatureType == CreatureType.kPet)
        {
            Pet pet = UserManager.Instance.userPet.FindPet(instanceId);
            string charImgName = pet.data.portrait;

            // Loads the portrait sprite from a Resources path under "Icon/", named by the pet
            // data's portrait field.
            m_imagePortrait.sprite = Resources.Load<Sprite>("Icon/" + string.Format("{0}", charImgName));

            // A ticket takes priority over the creature's cost. This must match the branch in
            // OnClickButton, or the shown price will differ from the charged one.
            if (UserManager.Instance.IsEnoughCost(CostType.kReviveTicket, 1))
            {
                m_imageCurrencyType.sprite = m_spriteReviveTicket;
                m_textCost.text = "1";
            }
            else
            {
                // Cost type values are taken as 1-based. For example, a cost type with value 2
                // picks sprite index 1.
                m_imageCurrencyType.sprite = m_spriteListCurrencyType[(int)creature.GetCostType() - 1];
                // The cost goes through ToString and double.Parse, so the display formatter gets a
                // double whatever numeric type GetCost returns.
                m_textCost.text = CommonLogic.ConvertScalingNumber(double.Parse(creature.GetCost().ToString()), creature.GetCostType());
            }

            // Grade is also 1-based: grade 1 uses the first sprite in the list.
            CommonLogic.EnableSprite(m_imageGrade, m_spriteListGrade[pet.grade - 1]);
        }
    }

    public void Display(bool display)
    {
        gameObject.SetActive(display);
    }

    public bool IsDisplaying()
    {
        return gameObject.activeSelf;
    }

    public void OnClickButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        if (UserManager.Instance.IsEnoughCost(CostType.kReviveTicket, 1))
        {
            revive(CostType.kReviveTicket, 1d);
        }
        else
        {
            revive(m_currentCreature.GetCostType(), double.Parse(m_currentCreature.GetCost().ToString()));
        }
    }

    private void revive(CostType costType, double cost)
    {
        PopupViewDelegate del = new PopupViewDelegate();
        del.ButtonClicked += (index) =>
        {
            // Any button other than OK leaves everything unchanged.
            if (index == (int)ButtonType.kOk)
            {
                // The charge only goes ahead when the creature is set and CanRevive returns false.
                // Otherwise a revive-failed alert is shown.
                if (m_currentCreature != null && (m_currentCreature.CanRevive() == false))
                {
                    // Affordability is checked again at confirm time, because the balance may have
                    // changed since the popup opened.
                    if (UserManager.Instance.IsEnoughCost(costType, cost))
                    {
                        // AddCost takes a negative amount to deduct. The same signed amount goes
                        // into costData for ChangeCost.
                        UserManager.Instance.AddCost(costType, -cost);
                        DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(costType), AnalyticsAction.Revive_Pet, string.Empty, cost);
                        ConsumeCostData costData = new ConsumeCostData();
                        costData.type = costType;
                        costData.cost = -cost;
                        costData.description = "펫 부활";
                        costData.option = string.Empty;

                        UserManager.Instance.ChangeCost(costData);

                        m_currentCreature.ResetReviveTime();
                    }
                    else
                    {
                        // Crystals get their own popup. Other currencies show a tooltip message
                        // instead.
                        if (costType == CostType.kCrystal)
                        {
                            TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
                        }
                        else
                        {
                            TooltipTextComponent.PlayCostNotEnoughMessage(costType);
                        }
                    }
                }
                else
                {
                    TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_revivefailed"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_revivefailed"), null);
                }
            }
        };

        // The gold cost of 0 is paired with the real cost type and amount. del receives the button
        // index once the user answers.
        UIManager.Instance.PopupController.DisplaySellPopup(
            TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_gem_use"),
            TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_revivepet"),
            false,
            CostType.kGold,
            0d,
            true,
            costType,
            cost,
            del
        );
    }
}
