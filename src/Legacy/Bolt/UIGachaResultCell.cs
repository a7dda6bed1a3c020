/*
 * A single result slot that draws the icon of a pet, treasure or passive. A grade badge, border
 * frame and symbol appear only for entries of type kPet. Owners call SetIndex to attach a click
 * callback, which OnClickCell invokes with the stored index. Every setter loads its icon from
 * Resources under Icon/. They differ in whether grade and symbol are read from a live Pet or from
 * static data, and treasures and passives clear every decoration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UIGachaResultCell : MonoBehaviour {
    [SerializeField] private Image m_imageIcon;
    [SerializeField] private Image m_imageSymbolBackground;
    [SerializeField] private Image m_imageSymbol;
    [SerializeField] private List<Sprite> m_spriteListSymbol;
    [SerializeField] private Image m_imageGrade;
    [SerializeField] private List<Sprite> m_spriteListGrade;
    [SerializeField] private Image m_imageBorder;
    [SerializeField] private List<Sprite> m_spriteListBorder;
    /// <summary>
    /// Square border size for grades below 6; grades 6 and above use m_borderSize_6 instead.
    /// </summary>
    [SerializeField] private float m_borderSize = 125.0f;
    [SerializeField] private float m_borderSize_6 = 135.0f;

    private Action<int> m_select;
    private int m_index;

    /// <summary>
    /// The callback may be null, in which case taps on the cell do nothing.
    /// </summary>
    public void SetIndex(int index, Action<int> selected) {
        m_index = index;
        m_select = selected;
    }

    public void OnClickCell() {
        if (m_select != null) {
            m_select(m_index);
        }
    }

    public void SetPet(Pet pet) {
        Sprite sprite = Resources.Load<Sprite>(string.Format("Icon/{0}", pet.data.portrait));
        CommonLogic.EnableSprite(m_imageIcon, sprite, false);
        // Only real pets get a grade badge, border and symbol. Each sprite list is indexed by
        // value - 1, so a grade 2 pet uses m_spriteListGrade[1] and m_spriteListBorder[1].
        if (pet.data.pet_type == (int)PetType.kPet) {
            CommonLogic.EnableSprite(m_imageGrade, m_spriteListGrade[(pet.grade - 1)], false);
            float borderSize = pet.grade < 6 ? m_borderSize : m_borderSize_6;
            CommonLogic.EnableSprite(m_imageBorder, m_spriteListBorder[(pet.grade - 1)], borderSize, borderSize);
            m_imageSymbolBackground.enabled = true;
            CommonLogic.EnableSprite(m_imageSymbol, m_spriteListSymbol[(pet.data.symbol - 1)], false);
        }
        else {
            CommonLogic.DisableSprite(m_imageGrade);
            CommonLogic.DisableSprite(m_imageBorder);
            m_imageSymbolBackground.enabled = false;
            CommonLogic.DisableSprite(m_imageSymbol);
        }
    }

    /// <summary>
    /// Treasures show only their icon; every pet decoration is cleared in case the cell last showed
    /// a pet.
    /// </summary>
    public void SetTreasure(Treasure treasure) {
        Sprite sprite = Resources.Load<Sprite>(string.Format("Icon/{0}", treasure.data.icon));
        CommonLogic.EnableSprite(m_imageIcon, sprite, false);
        CommonLogic.DisableSprite(m_imageGrade);
        CommonLogic.DisableSprite(m_imageBorder);
        m_imageSymbolBackground.enabled = false;
        CommonLogic.DisableSprite(m_imageSymbol);
    }

    /// <summary>
    /// Works like SetPet, but without an owned instance the grade comes from the data's base_grade.
    /// </summary>
    public void SetPetData(PetData data) {
        Sprite sprite = Resources.Load<Sprite>(string.Format("Icon/{0}", data.portrait));
        CommonLogic.EnableSprite(m_imageIcon, sprite, false);
        if (data.pet_type == (int)PetType.kPet) {
            CommonLogic.EnableSprite(m_imageGrade, m_spriteListGrade[(data.base_grade - 1)], false);
            float borderSize = data.base_grade < 6 ? m_borderSize : m_borderSize_6;
            CommonLogic.EnableSprite(m_imageBorder, m_spriteListBorder[(data.base_grade - 1)], borderSize, borderSize);
            m_imageSymbolBackground.enabled = true;
            CommonLogic.EnableSprite(m_imageSymbol, m_spriteListSymbol[(data.symbol - 1)], false);
        }
        else {
            CommonLogic.DisableSprite(m_imageGrade);
            CommonLogic.DisableSprite(m_imageBorder);
            m_imageSymbolBackground.enabled = false;
            CommonLogic.DisableSprite(m_imageSymbol);
        }
    }

    public void SetTreasureData(TreasureData data) {
        Sprite sprite = Resources.Load<Sprite>(string.Format("Icon/{0}", data.icon));
        CommonLogic.EnableSprite(m_imageIcon, sprite, false);
        CommonLogic.DisableSprite(m_imageGrade);
        CommonLogic.DisableSprite(m_imageBorder);
        m_imageSymbolBackground.enabled = false;
        CommonLogic.DisableSprite(m_imageSymbol);
    }

    /// <summary>
    /// Passives show only their icon, with all pet decorations cleared.
    /// </summary>
    public void SetPassiveData(PassiveData data) {
        Sprite sprite = Resources.Load<Sprite>(string.Format("Icon/{0}", data.icon));
        CommonLogic.EnableSprite(m_imageIcon, sprite, false);
        CommonLogic.DisableSprite(m_imageGrade);
        CommonLogic.DisableSprite(m_imageBorder);
        m_imageSymbolBackground.enabled = false;
        CommonLogic.DisableSprite(m_imageSymbol);
    }
}
