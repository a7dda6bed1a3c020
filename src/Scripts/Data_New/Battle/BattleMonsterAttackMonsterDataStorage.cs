/*
 * Loads battle_monsterattack_monster rows into a list in plist enumeration order and builds a
 * second list of distinct monster ids in the same pass. An id enters the id list the first time it
 * is seen, so an id repeated across rows appears once, and the id list can be shorter than the row
 * list.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BattleMonsterAttackMonsterDataStorage : LogicDataStorageBase
{
    private const string m_kPlistFileName = "battle_monsterattack_monster";

    private List<BattleMonsterAttackMonsterData> m_battleMonsterAttackMonsterDataDict = null;
    public List<BattleMonsterAttackMonsterData> BattleMonsterAttackMonsterDataList { get { return m_battleMonsterAttackMonsterDataDict; } }

    private List<int> m_monsterIdList = null;
    public List<int> MonsterIdList { get { return m_monsterIdList; } }

    public BattleMonsterAttackMonsterDataStorage(string path)
    {
        Load<BattleMonsterAttackMonsterDataStorage>(path + m_kPlistFileName, true);
    }

    public override void Load(PList plist)
    {
        m_battleMonsterAttackMonsterDataDict = new List<BattleMonsterAttackMonsterData>();
        m_monsterIdList = new List<int>();

        foreach (KeyValuePair<string, object> kv in plist)
        {
            BattleMonsterAttackMonsterData v_battleMonsterAttackMonster = BattleMonsterAttackMonsterData.LoadFromPlist((PList)kv.Value);

            m_battleMonsterAttackMonsterDataDict.Add(v_battleMonsterAttackMonster);

            // List.Contains is a linear scan, so this pass grows with rows times distinct ids.
            if (false == m_monsterIdList.Contains(v_battleMonsterAttackMonster.monster_id))
            {
                m_monsterIdList.Add(v_battleMonsterAttackMonster.monster_id);
            }
        }
    }
}
