/*
 * Shows pet war damage bars for both sides of the current dungeon, together with both nicknames.
 * RefreshView binds the user's and the enemy's creatures to their slot lists by index and hides
 * the unused slots. OnEnable subscribes only to the Attacked events of both groups, and OnDisable
 * removes those handlers. Each event starts a coroutine per side that waits one frame, then scales
 * that side's visible bars against the largest total on that side, so the two sides are scaled
 * separately.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SPASUnity;
using PelbeLor.Library;

public class UIPlayPetWarView : MonoBehaviour
{
    [SerializeField] private List<UIPlayStatusUserCreatureSlot> m_slotListUserCreature;
    [SerializeField] private List<UIPlayStatusUserCreatureSlot> m_slotListOpponentCreature;
    [SerializeField] private Text m_textUserNickname;
    [SerializeField] private Text m_textOpponentNickname;

    private PelbeLor.Library.BigInteger zero = new PelbeLor.Library.BigInteger(0);

    public void RefreshView()
    {
        var userCreatures = TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetUser().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < m_slotListUserCreature.Count; i++)
        {
            if (i < userCreatures.Count)
            {
                m_slotListUserCreature[i].SetCreature(userCreatures[i]);
                m_slotListUserCreature[i].gameObject.SetActive(true);
            }
            else
            {
                m_slotListUserCreature[i].gameObject.SetActive(false);
            }
        }

        var opponentCreatures = TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetEnemy().GetCreatureGroup().GetCreatures();

        for (int i = 0; i < m_slotListOpponentCreature.Count; i++)
        {
            if (i < opponentCreatures.Count)
            {
                m_slotListOpponentCreature[i].SetCreature(opponentCreatures[i]);
                m_slotListOpponentCreature[i].gameObject.SetActive(true);
            }
            else
            {
                m_slotListOpponentCreature[i].gameObject.SetActive(false);
            }
        }


        m_textUserNickname.text = PelbeLor.Library.TMonoSingleton<SPASUnityManager>.Instance.Nickname;
        // The opponent's nickname stays empty unless the current dungeon is a DungeonPet that has
        // match data.
        m_textOpponentNickname.text = string.Empty;

        var currentDungeon = TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon() as DungeonPet;
        if (currentDungeon != null)
        { 
            var petMatchData = currentDungeon.GetCurrentMatchData();
            if (petMatchData != null)
            {
                m_textOpponentNickname.text = petMatchData.decodedData.nickname;
            }
        }
    }

    void OnEnable()
    {
        // OnEnable calls GetCurrentDungeon without a null check, so a current dungeon must exist
        // whenever the view is enabled or disabled.
        var userCreatures = TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetUser().GetCreatureGroup().GetCreatures();
        for (int i = 0; i < userCreatures.Count; i++)
            userCreatures[i].Attacked += userCreatureAttackedValueChanged;

        var opponentCreatures = TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetEnemy().GetCreatureGroup().GetCreatures();
        for (int i = 0; i < opponentCreatures.Count; i++)
            opponentCreatures[i].Attacked += opponentCreatureAttackedValueChanged;
    }

    void OnDisable()
    {
        var userCreatures = TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetUser().GetCreatureGroup().GetCreatures();
        for (int i = 0; i < userCreatures.Count; i++)
            userCreatures[i].Attacked -= userCreatureAttackedValueChanged;

        var opponentCreatures = TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetEnemy().GetCreatureGroup().GetCreatures();
        for (int i = 0; i < opponentCreatures.Count; i++)
            opponentCreatures[i].Attacked -= opponentCreatureAttackedValueChanged;
    }

    private void userCreatureAttackedValueChanged(PelbeLor.Library.BigInteger v)
    {
        StartCoroutine("userCreatureAttackedValueChangedRoutine", v);
    }

    private IEnumerator userCreatureAttackedValueChangedRoutine(PelbeLor.Library.BigInteger v)
    {
        // The one-frame wait lets the slots add this hit to their totals before the maximum is
        // taken.
        yield return null;
        var maxValue = v;

        for (int i = 0; i < m_slotListUserCreature.Count; i++)
        {
            if (m_slotListUserCreature[i].IsEnabled())
            {
                var tempValue = m_slotListUserCreature[i].GetCurrentTotalValue();
                // Zero totals are skipped. The maximum is the event value or any larger slot
                // total; with 400 and 100 and v = 80, the bars become 1 and 0.25.
                if (tempValue != zero && maxValue < tempValue)
                    maxValue = tempValue;
            }
        }

        for (int i = 0; i < m_slotListUserCreature.Count; i++)
        {
            if (m_slotListUserCreature[i].IsEnabled())
                m_slotListUserCreature[i].DrawSlider(maxValue);
        }
    }

    private void opponentCreatureAttackedValueChanged(PelbeLor.Library.BigInteger v)
    {
        StartCoroutine("opponentCreatureAttackedValueChangedRoutine", v);
    }

    private IEnumerator opponentCreatureAttackedValueChangedRoutine(PelbeLor.Library.BigInteger v)
    {
        // This mirrors the user-side routine but only touches opponent slots, so each side's bars
        // stay relative to that side's best.
        yield return null;
        var maxValue = v;

        for (int i = 0; i < m_slotListOpponentCreature.Count; i++)
        {
            if (m_slotListOpponentCreature[i].IsEnabled())
            {
                var tempValue = m_slotListOpponentCreature[i].GetCurrentTotalValue();
                if (tempValue != zero && maxValue < tempValue)
                    maxValue = tempValue;
            }
        }

        for (int i = 0; i < m_slotListOpponentCreature.Count; i++)
        {
            if (m_slotListOpponentCreature[i].IsEnabled())
                m_slotListOpponentCreature[i].DrawSlider(maxValue);
        }
    }
}
