/*
 * Loads battle_story_randombox rows into a dictionary keyed by each plist key parsed as an
 * integer, with one BattleStoryRandomBoxData per row.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class BattleStoryRandomBoxDataStorage : LogicDataStorageBase
{
    private const string m_kPlistFileName = "battle_story_randombox";

    private Dictionary<int, BattleStoryRandomBoxData> m_battleStoryRandomBoxDataDict = null;
    public Dictionary<int, BattleStoryRandomBoxData> BattleStoryRandomBoxDataDict { get { return m_battleStoryRandomBoxDataDict; } }

    public BattleStoryRandomBoxDataStorage(string path)
    {
        Load<BattleStoryRandomBoxDataStorage>(path + m_kPlistFileName, true);
    }

    public override void Load(PList plist)
    {
        m_battleStoryRandomBoxDataDict = new Dictionary<int, BattleStoryRandomBoxData>();

        foreach (KeyValuePair<string, object> kv in plist)
        {
            // A non-numeric key makes int.Parse throw, and two keys that parse to the same number
            // make Add throw.
            int key = int.Parse(kv.Key);

            BattleStoryRandomBoxData v_randomBox = BattleStoryRandomBoxData.LoadFromPlist((PList)kv.Value);

            m_battleStoryRandomBoxDataDict.Add(key, v_randomBox);
        }
    }
}
