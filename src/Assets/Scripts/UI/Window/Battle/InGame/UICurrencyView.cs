/*
 * Shows up to three currency icons by hiding every entry in the serialized lists and enabling only
 * those matching the given cost types.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using PelbeLor.Library;
public class UICurrencyView : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> m_objectListCurrencyType;
    [SerializeField]
    private List<Animator> m_animatorListCurrencyType;

    public void Display(CostType cost1, CostType cost2, CostType cost3)
    {
        for (int i = 0; i < m_objectListCurrencyType.Count; ++i)
        {
            m_objectListCurrencyType[i].SetActive(false);
            m_animatorListCurrencyType[i].enabled = false;
        }

        // Entry index is the CostType value minus one, so CostType 1 maps to index 0. Passing the
        // same type twice shows one icon.
        m_objectListCurrencyType[(int)cost1 - 1].SetActive(true);
        m_objectListCurrencyType[(int)cost2 - 1].SetActive(true);
        m_objectListCurrencyType[(int)cost3 - 1].SetActive(true);
    }
}
