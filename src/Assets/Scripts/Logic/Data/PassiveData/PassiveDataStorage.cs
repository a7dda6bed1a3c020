/*
 * Loads the passive table into a dictionary from the numeric entry key to its `PassiveData`. The
 * constructor appends "passive" to the given folder path for the base loader.
 */
using System;
using System.Collections.Generic;



[Serializable]
public class PassiveDataStorage : LogicDataStorageBase
{
	private const string m_kPlistFileName = "passive";

	private Dictionary<int, PassiveData> m_passiveDataDict;

	public Dictionary<int, PassiveData> PassiveDataDict => m_passiveDataDict;

    public PassiveDataStorage(string path)
    {
        this.Load<PassiveDataStorage>(path + PassiveDataStorage.m_kPlistFileName, true);
    }

    public override void Load(PList plist)
    {
        m_passiveDataDict = new Dictionary<int, PassiveData>();
		foreach (var target in plist)
		{
			// A non-numeric key makes int.Parse throw and a repeated id makes Add throw.
			int passiveId = int.Parse(target.Key);
			m_passiveDataDict.Add(passiveId, PassiveData.LoadFromPlist((PList)target.Value));
		} 
    }
}
