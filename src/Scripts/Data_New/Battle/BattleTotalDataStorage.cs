/*
 * Loads battle_total rows and groups them into lists keyed by dungeon type. The plist's own row
 * keys are ignored.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class BattleTotalDataStorage : LogicDataStorageBase
{
    private const string m_kPlistFileName = "battle_total";

    private Dictionary<DungeonType, List<BattleTotalData>> m_battleTotalDataDict = null;
    public Dictionary<DungeonType, List<BattleTotalData>> BattleTotalDataDict { get { return m_battleTotalDataDict; } }

    public BattleTotalDataStorage(string path)
    {
        Load<BattleTotalDataStorage>(path + m_kPlistFileName, true);
    }

    public override void Load(PList plist)
    {
        m_battleTotalDataDict = new Dictionary<DungeonType, List<BattleTotalData>>();

        foreach (KeyValuePair<string, object> kv in plist)
        {
            BattleTotalData v_battleTotal = BattleTotalData.LoadFromPlist((PList)kv.Value);

            // The int is cast to DungeonType without a range check, so a value with no named
            // member still becomes its own key.
            DungeonType key = (DungeonType)v_battleTotal.dungeon_type;
            // A list is created the first time a type is seen. Rows then keep plist enumeration
            // order, with no sort.
            if (false == m_battleTotalDataDict.ContainsKey(key))
            {
                m_battleTotalDataDict.Add(key, new List<BattleTotalData>());
            }

            m_battleTotalDataDict[key].Add(v_battleTotal);
        }
    }
}
