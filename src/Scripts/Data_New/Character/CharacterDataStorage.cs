/*
 * Loads the character table into a dictionary of CharacterData keyed by each plist key parsed as
 * an integer. CharacterData.LoadFromPlist does the per-row work, including the BigInteger stat
 * conversion.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class CharacterDataStorage : LogicDataStorageBase
{
    private const string m_kPlistFileName = "character";

    private Dictionary<int, CharacterData> m_characterDataDict = null;
    public Dictionary<int, CharacterData> CharacterDataDict { get { return m_characterDataDict; } }

    public CharacterDataStorage(string path)
    {
        Load<CharacterDataStorage>(path + m_kPlistFileName, true);
    }

    public override void Load(PList plist)
    {
        m_characterDataDict = new Dictionary<int, CharacterData>();

        foreach (KeyValuePair<string, object> kv in plist)
        {
            // A key that is not a number makes int.Parse throw before the row is read.
            int key = int.Parse(kv.Key);

            CharacterData v_character = CharacterData.LoadFromPlist((PList)kv.Value);

            m_characterDataDict.Add(key, v_character);
        }
    }
}
