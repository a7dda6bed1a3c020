/*
 * Loads random_table into a dictionary from the numeric entry key to its `RandomTableData`. Each
 * entry value must be an array, since it is cast straight to List<object>.
 */
using System;
using System.Collections.Generic;
using PelbeLor.Library;

[Serializable]
public class RandomTableDataStorage : LogicDataStorageBase
{
	private const string m_kPlistFileName = "random_table";

	private Dictionary<int, RandomTableData> m_randomTableDataDict;

	public Dictionary<int, RandomTableData> RandomTableDataDict => m_randomTableDataDict;

	public RandomTableDataStorage(string path)
	{
		this.Load<RandomTableDataStorage>(path + RandomTableDataStorage.m_kPlistFileName, true);
	}

	public override void Load(PList plist)
	{
		m_randomTableDataDict = new Dictionary<int, RandomTableData>();
		foreach (var target in plist)
		{
			int id = int.Parse(target.Key);
			m_randomTableDataDict.Add(id, RandomTableData.LoadFromPlist((List<object>)target.Value));
		}
	}
}
