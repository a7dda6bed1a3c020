/*
 * Loads the monster table. The constructor joins the folder path with "monster" and hands it to
 * the base class `Load<T>` call. The `Load` override builds a dictionary with one `MonsterData`
 * for each plist entry, keyed by the entry's numeric key.
 */
using System.Collections.Generic;

using System;

using PelbeLor.Library;

[Serializable]
public class MonsterDataStorage : LogicDataStorageBase
{
	private const string m_kPlistFileName = "monster";

	private Dictionary<int, MonsterData> m_monsterDataDict;

	public Dictionary<int, MonsterData> MonsterDataDict => m_monsterDataDict;

    public MonsterDataStorage(string path)
    {
        this.Load<MonsterDataStorage>(path + MonsterDataStorage.m_kPlistFileName, true);
    }

    public override void Load(PList plist)
    {
		m_monsterDataDict = new Dictionary<int, MonsterData>();
		foreach (var target in plist)
        {
			// int.Parse throws on a key that is not a number, and Dictionary.Add throws on a
			// repeated id.
			m_monsterDataDict.Add(int.Parse(target.Key), MonsterData.LoadFromPlist((PList)target.Value));
        }
    }
}
