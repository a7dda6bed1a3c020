/*
 * Holds one row of the battle_story table: a max stage, a kill-cost type and amount, and monster
 * attack and HP values. Ints and doubles are unboxed with exact types, so each plist value must
 * carry the matching tag.
 */
using System;


[Serializable]
public class BattleStoryData
{
    public int max_stage;
    public int monsterkill_cost_type;
    public double monsterkill_cost;
    public double monster_attack;
    public double monster_hp;

    public BattleStoryData()
    {
    }

    public static BattleStoryData LoadFromPlist(PList plist)
    {
        BattleStoryData v_battleStory = new BattleStoryData();

        v_battleStory.max_stage = (int)plist["max_stage"];
        v_battleStory.monsterkill_cost_type = (int)plist["monsterkill_cost_type"];
        v_battleStory.monsterkill_cost = (double)plist["monsterkill_cost"];
        v_battleStory.monster_attack = (double)plist["monster_attack"];
        v_battleStory.monster_hp = (double)plist["monster_hp"];

        return v_battleStory;
    }
}
