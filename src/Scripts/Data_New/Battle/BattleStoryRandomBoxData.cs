/*
 * Holds the battle_story_randombox settings as ten integers in four groups: a clear-random start,
 * end, ratio and id; a random box ratio and id; a noads ratio and id; and a time and cooltime
 * pair.
 */
using System;

[Serializable]
public class BattleStoryRandomBoxData
{
    public int battle_story_clear_random_start;
    public int battle_story_clear_random_end;
    public int battle_story_clear_random_ratio;
    public int battle_story_clear_random_id;

    public int battle_story_randombox_ratio;
    public int battle_story_randombox_id;

    public int battle_story_randombox_noads_ratio;
    public int battle_story_randombox_noads_id;

    public int battle_story_randombox_time;
    public int battle_story_randombox_cooltime;

    public BattleStoryRandomBoxData()
    {
    }

    public static BattleStoryRandomBoxData LoadFromPlist(PList plist)
    {
        BattleStoryRandomBoxData v_battleBox = new BattleStoryRandomBoxData();

        // Every key is required. A missing key throws KeyNotFoundException from the dictionary
        // indexer, and a value not stored under an integer tag fails the int unbox with
        // InvalidCastException.
        v_battleBox.battle_story_clear_random_start = (int)plist["battle_story_clear_random_start"];
        v_battleBox.battle_story_clear_random_end = (int)plist["battle_story_clear_random_end"];
        v_battleBox.battle_story_clear_random_ratio = (int)plist["battle_story_clear_random_ratio"];
        v_battleBox.battle_story_clear_random_id = (int)plist["battle_story_clear_random_id"];

        v_battleBox.battle_story_randombox_ratio = (int)plist["battle_story_randombox_ratio"];
        v_battleBox.battle_story_randombox_id = (int)plist["battle_story_randombox_id"];

        v_battleBox.battle_story_randombox_noads_ratio = (int)plist["battle_story_randombox_noads_ratio"];
        v_battleBox.battle_story_randombox_noads_id = (int)plist["battle_story_randombox_noads_id"];

        v_battleBox.battle_story_randombox_time = (int)plist["battle_story_randombox_time"];
        v_battleBox.battle_story_randombox_cooltime = (int)plist["battle_story_randombox_cooltime"];

        return v_battleBox;
    }
}
