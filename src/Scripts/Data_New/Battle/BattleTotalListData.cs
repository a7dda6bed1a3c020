/*
 * Holds one row of the battle_total_list table: name, description and icon strings, a sort order,
 * a dungeon type, a reward type, opening-condition fields and an unusable flag.
 * BattleTotalListDataStorage.IsDungeonDayOfWeekEnabled reads the open_day and open_weekend codes.
 */
using System;


[Serializable]
public class BattleTotalListData
{
    public string dungeon_name;
    public string dungeon_desc;
    public int order;
    public int dungeon_type;
    public string dungeon_icon;
    public int reward_type;
    public int dungeon_open_type;
    public double dungeon_open_value;
    public int dungeon_open_day;
    public int dungeon_open_weekend;
    public int unusable;

    public BattleTotalListData()
    {
    }

    public static BattleTotalListData LoadFromPlist(PList plist)
    {
        BattleTotalListData v_battleTotalList = new BattleTotalListData();

        v_battleTotalList.dungeon_name = (string)plist["dungeon_name"];
        v_battleTotalList.dungeon_desc = (string)plist["dungeon_desc"];
        v_battleTotalList.order = (int)plist["order"];
        v_battleTotalList.dungeon_type = (int)plist["dungeon_type"];
        v_battleTotalList.dungeon_icon = (string)plist["dungeon_icon"];
        v_battleTotalList.reward_type = (int)plist["reward_type"];
        v_battleTotalList.dungeon_open_type = (int)plist["dungeon_open_type"];
        // The value is unboxed as int and widened to double, so the plist must store it under an
        // integer tag.
        v_battleTotalList.dungeon_open_value = (int)plist["dungeon_open_value"];
        v_battleTotalList.dungeon_open_day = (int)plist["dungeon_open_day"];
        v_battleTotalList.dungeon_open_weekend = (int)plist["dungeon_open_weekend"];
        v_battleTotalList.unusable = (int)plist["unusable"];

        return v_battleTotalList;
    }
}
