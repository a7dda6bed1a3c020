/*
 * Shows one passive skill of a pet as a row with the pet's portrait, the passive's level, name and
 * formatted effect, the grade needed to upgrade it, and a cost button. SetPassive fills the row,
 * and the button's Select passes the stored passive, pet and required grade to the callback set by
 * SetSelectedEvent.
 */
using PelbeLor.Library;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPetPassiveCell : MonoBehaviour
{
    [SerializeField]
    private Image m_petIcon;
    [SerializeField]
    private CostButton m_button;
    [SerializeField]
    private Text m_petDescription;
    [SerializeField]
    private CanvasGroup m_canvasGroup;
    [SerializeField]
    private List<Sprite> m_spriteListGrade;
    [SerializeField]
    private Image m_imageGrade;

    private Passive m_passive;
    private Pet m_pet;
    private int m_requireGrade;
    private Action<Passive, Pet, int> m_selected;

    public void SetSelectedEvent(Action<Passive, Pet, int> selected)
    {
        m_selected = selected;
    }

    public void SetPassive(Passive passive, Pet pet, int requireGrade)
    {
        m_passive = passive;
        m_pet = pet;
        m_requireGrade = requireGrade;
        setIcon(pet.data.portrait);
        // The localized description is a format string filled with the option, condition and time
        // values for the passive's current level.
        string optionValue = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(passive.data.desc), CommonLogic.GetCurrentPassiveOptionValue(passive.data, passive.level),
            CommonLogic.GetCurrentPassiveConditionValue(passive.data, passive.level), CommonLogic.GetCurrentPassiveTimeValue(passive.data, passive.level));
        
        setDescription(string.Format("Lv.{0} {1}\n{2}", m_passive.level, TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(m_passive.data.name), optionValue));
        setGrade(requireGrade, pet.grade >= requireGrade);
        m_button.SetCost((CostType)m_passive.data.levelup_cost_type, m_passive.GetLevelUpCost());
        m_button.SetButton(Select);
        // The upgrade button shows only while the passive is below max level and the pet meets the
        // required grade.
        m_button.gameObject.SetActive(!m_passive.IsMaxLevel() && pet.grade >= requireGrade);
        // Dimmed to 70% when the passive's owner reports it is not enabled.
        m_canvasGroup.alpha = !m_passive.owner.EnableOwner() ? 0.7f : 1f;
    }

    private void setIcon(string iconName)
    {
        m_petIcon.sprite = Resources.Load<Sprite>(string.Format("Icon/{0}", iconName));
    }

    private void setGrade(int grade, bool enable)
    {
        // Grades start at 1, so grade 1 uses the first sprite; the icon is tinted red when the
        // pet's grade is too low.
        m_imageGrade.sprite = m_spriteListGrade[grade - 1];
        m_imageGrade.color = !enable ? Color.red : Color.white;
        m_imageGrade.SetNativeSize();
    }

    private void setDescription(string description)
    {
        m_petDescription.text = description;
    }


    /// <summary>
    /// Bound to the cost button in SetPassive; does nothing if no callback has been set.
    /// </summary>
    public void Select()
    {
        if(m_selected != null)
        {
            m_selected(m_passive, m_pet, m_requireGrade);
        }
    }
}
