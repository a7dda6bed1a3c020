/*
 * Loads the battle_monsterattack table into a list of rows sorted by count and answers lookups by
 * count. Load builds every row and then sorts the list in ascending order. GetMonsterStats relies
 * on that order to stop at the first row whose count is at least the requested one, and past the
 * last row it reuses that row's attack and HP.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BattleMonsterAttackDataStorage : LogicDataStorageBase
{
    private const string m_kPlistFileName = "battle_monsterattack";

    private List<BattleMonsterAttackData> m_battleMonsterAttackDataList = null;
    public List<BattleMonsterAttackData> BattleMonsterAttackDataDict { get { return m_battleMonsterAttackDataList; } }

    public BattleMonsterAttackDataStorage(string path)
    {
        Load<BattleMonsterAttackDataStorage>(path + m_kPlistFileName, true);
    }

    public override void Load(PList plist)
    {
        m_battleMonsterAttackDataList = new List<BattleMonsterAttackData>();

        foreach (KeyValuePair<string, object> kv in plist)
        {
            BattleMonsterAttackData v_battleMonsterAttack = BattleMonsterAttackData.LoadFromPlist((PList)kv.Value);

            m_battleMonsterAttackDataList.Add(v_battleMonsterAttack);
        }

        // GetMonsterStats depends on this ascending order. List.Sort is not stable, so rows with
        // equal count may end up in either order.
        m_battleMonsterAttackDataList.Sort(delegate (BattleMonsterAttackData x1, BattleMonsterAttackData x2)
        {
            return x1.count.CompareTo(x2.count);
        });
    }

    /// <summary>
    /// Example with rows at counts 10, 20 and 30: count 5 picks the row at 10, counts 15 and 20
    /// both pick the row at 20, and count 35 falls through to the row at 30.
    /// </summary>
    public void GetMonsterStats(int count, out double attack, out double health, out bool isBoss)
    {
        attack = 1.0d;
        health = 1.0d;
        isBoss = false;

        bool isfind = false;
        for (int n = 0; n < m_battleMonsterAttackDataList.Count; ++n)
        {
            if (count <= m_battleMonsterAttackDataList[n].count)
            {
                attack = m_battleMonsterAttackDataList[n].monster_attack;
                health = m_battleMonsterAttackDataList[n].monster_hp;
                isBoss = (m_battleMonsterAttackDataList[n].boss_effect == 1) ? true : false;
                isfind = true;

                break;
            }
        }

        // The fallback copies only attack and HP, so isBoss stays false beyond the last row. It
        // reads index Count - 1, so the table needs at least one row.
        if (false == isfind)
        {
            int lastIndex = (m_battleMonsterAttackDataList.Count - 1);

            attack = m_battleMonsterAttackDataList[lastIndex].monster_attack;
            health = m_battleMonsterAttackDataList[lastIndex].monster_hp;
        }
    }
}
