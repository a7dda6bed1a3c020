/*
 * Loads battle_total_list rows into a list sorted by order and decides whether a dungeon row is
 * open on a given weekday. The weekday check reads only the row's dungeon_open_day and
 * dungeon_open_weekend codes.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class BattleTotalListDataStorage : LogicDataStorageBase
{
    private const string m_kPlistFileName = "battle_total_list";

    private List<BattleTotalListData> m_battleTotalListDataList = null;
    public List<BattleTotalListData> BattleTotalListDataList { get { return m_battleTotalListDataList; } }

    public BattleTotalListDataStorage(string path)
    {
        Load<BattleTotalListDataStorage>(path + m_kPlistFileName, true);
    }

    public override void Load(PList plist)
    {
        m_battleTotalListDataList = new List<BattleTotalListData>();

        foreach (KeyValuePair<string, object> kv in plist)
        {
            m_battleTotalListDataList.Add(BattleTotalListData.LoadFromPlist((PList)kv.Value));
        }

        // The list is sorted ascending by order. List.Sort is not stable, so rows that share an
        // order value may swap.
        m_battleTotalListDataList.Sort(delegate (BattleTotalListData x1, BattleTotalListData x2)
        {
            return x1.order.CompareTo(x2.order);
        });
    }

    /// <summary>
    /// The rules apply in order: open_day 0 opens the dungeon every day; on Saturday or Sunday,
    /// open_weekend 1 opens it; otherwise open_day 1 to 5 matches Monday to Friday. Example: with
    /// open_day 3, the dungeon is open on Wednesday and closed on Thursday. On Saturday it is open
    /// only if open_weekend is 1, because weekends have no switch case and fall through to false.
    /// </summary>
    public bool IsDungeonDayOfWeekEnabled(BattleTotalListData data, DayOfWeek dayOfWeek)
    {
        if (0 == data.dungeon_open_day) return true;

        if (dayOfWeek == DayOfWeek.Saturday || dayOfWeek == DayOfWeek.Sunday)
        {
            if (1 == data.dungeon_open_weekend) return true;
        }

        bool v_showDungeon = false;
        switch (dayOfWeek)
        {
            case DayOfWeek.Monday:
                v_showDungeon = (1 == data.dungeon_open_day);
                break;

            case DayOfWeek.Tuesday:
                v_showDungeon = (2 == data.dungeon_open_day);
                break;

            case DayOfWeek.Wednesday:
                v_showDungeon = (3 == data.dungeon_open_day);
                break;

            case DayOfWeek.Thursday:
                v_showDungeon = (4 == data.dungeon_open_day);
                break;

            case DayOfWeek.Friday:
                v_showDungeon = (5 == data.dungeon_open_day);
                break;
        }

        return v_showDungeon;
    }
}
