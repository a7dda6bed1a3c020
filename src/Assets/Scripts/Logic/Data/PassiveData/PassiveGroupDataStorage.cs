/*
 * Loads passive_group and collects rows into lists keyed by each row's group_id. The plist entry
 * keys only drive the enumeration and are not parsed.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PassiveGroupDataStorage : LogicDataStorageBase
{
	private const string m_kPlistFileName = "passive_group";

	private Dictionary<int, List<PassiveGroupData>> m_passiveGroupDataDict;

	public Dictionary<int, List<PassiveGroupData>> PassiveGroupDataDict => m_passiveGroupDataDict;

    public PassiveGroupDataStorage(string path)
    {
        this.Load<PassiveGroupDataStorage>(path + PassiveGroupDataStorage.m_kPlistFileName, true);
    }

    public override void Load(PList plist)
    {
        m_passiveGroupDataDict = new Dictionary<int, List<PassiveGroupData>>();
		// Rows land in each list in plist enumeration order; the order field is stored but not
		// used for sorting here.
		foreach (var target in plist)
		{
			var passiveGroupData = PassiveGroupData.LoadFromPlist((PList)target.Value);
			var groupId = passiveGroupData.group_id;
			// The list is created on the first row of a group, so many rows per group_id are the
			// normal case.
			if (!m_passiveGroupDataDict.ContainsKey(groupId))
			{
				m_passiveGroupDataDict.Add(groupId, new List<PassiveGroupData>());
			}
			
			m_passiveGroupDataDict[groupId].Add(passiveGroupData);
		} 
    }
}
