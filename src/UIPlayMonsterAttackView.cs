/*
 * Shows two columns of player creature slots: damage dealt and damage taken. RefreshView binds
 * each slot to the creature at the same index and hides the extra slots. OnEnable subscribes the
 * view to every creature's Attacked and GetDamaged events, and OnDisable unsubscribes it. Each
 * event starts a coroutine that waits one frame, then rescales every visible bar against the
 * largest total in its column. The slots count the totals themselves, through their own event
 * handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PelbeLor.Library;

public class UIPlayMonsterAttackView : MonoBehaviour
{
    [SerializeField] private List<UIPlayStatusUserCreatureSlot> m_slotListAttack;
    [SerializeField] private List<UIPlayStatusUserCreatureSlot> m_slotListGetDamaged;
    /// <summary>
    /// A shared zero for comparisons, so that a new BigInteger is not built on every check.
    /// </summary>
    private PelbeLor.Library.BigInteger zero = new PelbeLor.Library.BigInteger(0);

    public void RefreshView()
    {
        var creatures = TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures();

        for (int i = 0; i < m_slotListAttack.Count; i++)
        {
            if (i < creatures.Count)
            {
                m_slotListAttack[i].SetCreature(creatures[i]);
                m_slotListAttack[i].gameObject.SetActive(true);
            }
            else
            {
                m_slotListAttack[i].gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < m_slotListGetDamaged.Count; i++)
        {
            if (i < creatures.Count)
            {
                m_slotListGetDamaged[i].SetCreature(creatures[i]);
                m_slotListGetDamaged[i].gameObject.SetActive(true);
            }
            else
            {
                m_slotListGetDamaged[i].gameObject.SetActive(false);
            }
        }
    }

    void OnEnable()
    {
        var creatures = TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures();
        // Subscriptions use the creature list as it is now. OnDisable removes them again only if
        // the group still holds the same creatures.
        for (int i = 0; i < creatures.Count; i++)
        {
            creatures[i].Attacked += attackedValueChanged;
            creatures[i].GetDamaged += getDamagedValueChanged;
        }
    }

    void OnDisable()
    {
        var creatures = TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures();
        for (int i = 0; i < creatures.Count; i++)
        {
            creatures[i].Attacked -= attackedValueChanged;
            creatures[i].GetDamaged -= getDamagedValueChanged;
        }
    }

    private void attackedValueChanged(PelbeLor.Library.BigInteger v)
    {
        // Every event starts its own coroutine by name, so several bursts in one frame each redraw
        // the bars.
        StartCoroutine("attackedValueChangedRoutine", v);
    }

    private IEnumerator attackedValueChangedRoutine(PelbeLor.Library.BigInteger v)
    {
        // Waiting one frame lets every handler of the same event run first, including the slots'
        // own addValue, so the totals read below include this hit.
        yield return null;
        var maxValue = v;

        for (int i = 0; i < m_slotListAttack.Count; i++)
        {
            if (m_slotListAttack[i].IsEnabled())
            {
                var tempValue = m_slotListAttack[i].GetCurrentTotalValue();
                // The maximum starts at the event value and rises to the largest nonzero total.
                // With totals 50, 200 and 0 and v = 30, it becomes 200 and the bars show 0.25, 1
                // and 0.
                if (tempValue != zero && maxValue < tempValue)
                    maxValue = tempValue;
            }
        }

        for (int i = 0; i < m_slotListAttack.Count; i++)
        {
            if (m_slotListAttack[i].IsEnabled())
                m_slotListAttack[i].DrawSlider(maxValue);
        }
    }

    private void getDamagedValueChanged(PelbeLor.Library.BigInteger v)
    {
        StartCoroutine("getDamagedValueChangedRoutine", v);
    }

    private IEnumerator getDamagedValueChangedRoutine(PelbeLor.Library.BigInteger v)
    {
        yield return null;
        var maxValue = v;

        for (int i = 0; i < m_slotListGetDamaged.Count; i++)
        {
            if (m_slotListGetDamaged[i].IsEnabled())
            {
                var tempValue = m_slotListGetDamaged[i].GetCurrentTotalValue();
                if (tempValue != zero && maxValue < tempValue)
                    maxValue = tempValue;
            }
        }

        for (int i = 0; i < m_slotListGetDamaged.Count; i++)
        {
            if (m_slotListGetDamaged[i].IsEnabled())
                m_slotListGetDamaged[i].DrawSlider(maxValue);
        }
    }
}
