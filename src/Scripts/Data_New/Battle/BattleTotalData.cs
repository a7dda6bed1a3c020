/*
 * Holds one row of the battle_total table: a dungeon type, kill and clear costs each with a type
 * code, a stage passive id, monster attack and HP values, and a clear-random ratio and id. The
 * storage class groups rows by dungeon_type, so that value decides which list a row lands in.
 */
using System;


[Serializable]
public class BattleTotalData
{
    public int dungeon_type;
    public int monsterkill_cost_type;
    public double monsterkill_cost;
    public int clear_cost_type;
    public double clear_cost;
    public int stage_passive;
    public double monster_attack;
    public double monster_hp;
    public int clear_random_ratio;
    public int clear_random_id;

    public BattleTotalData()
    {
    }

    public static BattleTotalData LoadFromPlist(PList plist)
    {
        BattleTotalData v_battleTotal = new BattleTotalData();

        v_battleTotal.dungeon_type = (int)plist["dungeon_type"];
        v_battleTotal.monsterkill_cost_type = (int)plist["monsterkill_cost_type"];
        v_battleTotal.monsterkill_cost = (double)plist["monsterkill_cost"];
        v_battleTotal.clear_cost_type = (int)plist["clear_cost_type"];
        v_battleTotal.clear_cost = (double)plist["clear_cost"];
        v_battleTotal.stage_passive = (int)plist["stage_passive"];
        v_battleTotal.monster_attack = (double)plist["monster_attack"];
        v_battleTotal.monster_hp = (double)plist["monster_hp"];
        v_battleTotal.clear_random_ratio = (int)plist["clear_random_ratio"];
        v_battleTotal.clear_random_id = (int)plist["clear_random_id"];

        return v_battleTotal;
    }
}
