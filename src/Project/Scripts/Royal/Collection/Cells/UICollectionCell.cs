/*
 * Fills one collection grid cell with either a pet or a treasure and reports clicks by the cell's
 * index. SetPet and SetTreasure each overwrite the index and every image they touch, so a reused
 * cell can switch between the two kinds, and uncollected entries get a grayscale material. The
 * click callback is set separately with SetClickEvent and is called from OnClickPetCell with the
 * last stored index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UICollectionCell : MonoBehaviour
{
    [SerializeField]
    private Image m_imagePortrait;

    [SerializeField]
    private Image m_imageGrade;
    [SerializeField]
    private List<Sprite> m_spriteListGrade;

    [SerializeField]
    private Image m_imageSymbolBackground;
    [SerializeField]
    private Image m_imageSymbol;
    [SerializeField]
    private List<Sprite> m_spriteListSymbol;

    [SerializeField]
    private Material m_materialGrayscale;

    [SerializeField]
    private Image m_imageBorder;
    [SerializeField]
    private List<Sprite> m_spriteListBorder;

    private int m_index;
    private Action<int> m_clicked;

    /// <summary>
    /// grade is 1-based: grade 1 picks the first grade and border sprite, so it must lie between 1
    /// and each list's count. The symbol enum value is used 1-based in the same way.
    /// </summary>
    public void SetPet(int index, PetData data, int grade, bool isCollected)
    {
        m_index = index;

        if (data == null)
        {
            CommonLogic.DisableSprite(m_imagePortrait);
            CommonLogic.DisableSprite(m_imageGrade);
            CommonLogic.DisableSprite(m_imageSymbol);
        }
        else
        {
            CommonLogic.EnableSprite(m_imagePortrait, Resources.Load<Sprite>(string.Format("Icon/{0}", data.portrait)), false);
            CommonLogic.EnableSprite(m_imageGrade, m_spriteListGrade[grade - 1], true, 0.7f);
            CommonLogic.EnableSprite(m_imageSymbol, m_spriteListSymbol[(int)data.symbol - 1], false);

            // Grades below 6 get a 100 by 100 border and grade 6 or higher a 108 by 108 one; grade
            // 5 gives 100, grade 6 gives 108.
            float imageSize = (grade < 6 ? 100 : 108);
            CommonLogic.EnableSprite(m_imageBorder, m_spriteListBorder[grade - 1], imageSize, imageSize);
        }

        // Materials are assigned even when data is null; null restores the default UI material for
        // collected entries.
        m_imagePortrait.material = isCollected == false ? m_materialGrayscale : null;
        m_imageGrade.material = isCollected == false ? m_materialGrayscale : null;
        m_imageBorder.material = isCollected == false ? m_materialGrayscale : null;

        m_imageSymbolBackground.enabled = true;
    }

    public void SetTreasure(int index, TreasureData data, bool isCollected)
    {
        m_index = index;

        if (data == null)
        {
            CommonLogic.DisableSprite(m_imagePortrait);
        }
        else
        {
            CommonLogic.EnableSprite(m_imagePortrait, Resources.Load<Sprite>(string.Format("Icon/{0}", data.icon)), false);
        }

        m_imagePortrait.material = isCollected == false ? m_materialGrayscale : null;

        // Treasure cells hide grade, symbol and border and clear their materials, so grayscale
        // left from an earlier pet does not remain.
        CommonLogic.DisableSprite(m_imageGrade);
        CommonLogic.DisableSprite(m_imageSymbol);
        CommonLogic.DisableSprite(m_imageBorder);
        m_imageGrade.material = null;
        m_imageBorder.material = null;

        m_imageSymbolBackground.enabled = false;
    }

    public void SetClickEvent(Action<int> clicked)
    {
        m_clicked = clicked;
    }

    public void OnClickPetCell()
    {
        // Clicks that arrive before SetClickEvent are ignored.
        if (m_clicked != null)
        {
            m_clicked(m_index);
        }
    }
}
