/*
 * Loads battle_story rows into a dictionary keyed by each row's plist key parsed as an integer.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class BattleStoryDataStorage : LogicDataStorageBase
{
    private const string m_kPlistFileName = "battle_story";

    private Dictionary<int, BattleStoryData> m_battleStoryDataDict = null;
    public Dictionary<int, BattleStoryData> BattleStoryDataDict { get { return m_battleStoryDataDict; } }

    public BattleStoryDataStorage(string path)
    {
        Load<BattleStoryDataStorage>(path + m_kPlistFileName, true);
    }

    public override void Load(PList plist)
    {
        m_battleStoryDataDict = new Dictionary<int, BattleStoryData>();

        foreach (KeyValuePair<string, object> kv in plist)
        {
            // int.Parse throws on a non-numeric key. Add throws if two keys parse to the same
            // number, such as "7" and "07".
            int key = int.Parse(kv.Key);

            BattleStoryData v_battleStory = BattleStoryData.LoadFromPlist((PList)kv.Value);

            m_battleStoryDataDict.Add(key, v_battleStory);
        }
    }
}
