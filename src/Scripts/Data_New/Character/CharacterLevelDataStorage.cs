/*
 * Loads the character_level table into a dictionary keyed by level and records the highest level
 * seen.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class CharacterLevelDataStorage : LogicDataStorageBase
{
    private const string m_kPlistFileName = "character_level";

    private Dictionary<int, CharacterLevelData> m_characterLevelDataDict = null;
    public Dictionary<int, CharacterLevelData> CharacterLevelDataDict { get { return m_characterLevelDataDict; } }

    private int m_characterMaxLevel;
    public int CharacterMaxLevel { get { return m_characterMaxLevel; } }

    public CharacterLevelDataStorage(string path)
    {
        Load<CharacterLevelData>(path + m_kPlistFileName, true);
    }

    public override void Load(PList plist)
    {
        m_characterLevelDataDict = new Dictionary<int, CharacterLevelData>();

        // The maximum is reset before the loop so a reload starts from zero. An empty table leaves
        // it at 0.
        this.m_characterMaxLevel = 0;
        foreach (KeyValuePair<string, object> kv in plist)
        {
            CharacterLevelData v_charLevel = CharacterLevelData.LoadFromPlist((PList)kv.Value);

            // Only the remainder after dividing by 10000 forms the level, so key "10025" becomes
            // 25. Keys that share a remainder, such as "10025" and "20025", collide, and Add
            // throws.
            int key = (int.Parse(kv.Key) % 10000);
            this.m_characterLevelDataDict.Add(key, v_charLevel);

            if (this.m_characterMaxLevel < key)
                this.m_characterMaxLevel = key;
        }
    }
}
