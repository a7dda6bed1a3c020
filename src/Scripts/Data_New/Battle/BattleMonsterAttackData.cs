/*
 * Holds one row of the monster-attack table: an integer count threshold, attack and HP values, and
 * a boss flag kept as an int. LoadFromPlist copies each named key out of a row dictionary, and the
 * storage class sorts rows by count before matching against them.
 */
using System;


[Serializable]
public class BattleMonsterAttackData
{
    public int count;
    public double monster_attack;
    public double monster_hp;
    public int boss_effect;

    public BattleMonsterAttackData()
    {
    }

    public static BattleMonsterAttackData LoadFromPlist(PList plist)
    {
        BattleMonsterAttackData v_battleMonsterAttack = new BattleMonsterAttackData();

        v_battleMonsterAttack.count = (int)plist["count"];
        v_battleMonsterAttack.monster_attack = (double)plist["monster_attack"];
        v_battleMonsterAttack.monster_hp = (double)plist["monster_hp"];
        v_battleMonsterAttack.boss_effect = (int)plist["boss_effect"];

        return v_battleMonsterAttack;
    }
}
