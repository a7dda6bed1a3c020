/*
 * Loads the group_monster table. The constructor passes the folder path plus "group_monster" to
 * the base loader. `Load` turns each plist entry into a `MonsterGroupData`, keyed by the entry's
 * numeric key, so a group id maps to its list of monster ids.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MonsterGroupDataStorage : LogicDataStorageBase
{
	private const string m_kPlistFileName = "group_monster";

	private Dictionary<int, MonsterGroupData> m_monsterGroupDataDict;

	public Dictionary<int, MonsterGroupData> MonsterGroupDataDict => m_monsterGroupDataDict;

    public MonsterGroupDataStorage(string path)
    {
        this.Load<MonsterGroupDataStorage>(path + MonsterGroupDataStorage.m_kPlistFileName, true);
    }

    public override void Load(PList plist)
    {
		m_monsterGroupDataDict = new Dictionary<int, MonsterGroupData>();
        foreach (var target in plist)
        {
			MonsterGroupData monsterGroupData = MonsterGroupData.LoadFromPlist((PList)target.Value);
			// The key comes from the plist entry, not from the row; a non-numeric key makes
			// int.Parse throw, and a repeated key makes Add throw.
			m_monsterGroupDataDict.Add(int.Parse(target.Key), monsterGroupData);
        }
    }
}
