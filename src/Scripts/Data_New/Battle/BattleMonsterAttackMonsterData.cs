/*
 * Holds one row of the battle_monsterattack_monster table, which carries only a monster id,
 * unboxed as int from the row dictionary.
 */
using System;


[Serializable]
public class BattleMonsterAttackMonsterData
{
    public int monster_id;

    public BattleMonsterAttackMonsterData()
    {
    }

    public static BattleMonsterAttackMonsterData LoadFromPlist(PList plist)
    {
        BattleMonsterAttackMonsterData v_battleMonsterAttackMonster = new BattleMonsterAttackMonsterData();

        v_battleMonsterAttackMonster.monster_id = (int)plist["monster_id"];

        return v_battleMonsterAttackMonster;
    }
}
