/*
 * Loads the petwarbot table into a dictionary from the numeric entry key to its `PetWarBotData`. A
 * non-numeric key makes int.Parse throw and a duplicate makes Add throw.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PetWarBotDataStorage : LogicDataStorageBase
{
	private const string m_kPlistFileName = "petwarbot";

	private Dictionary<int, PetWarBotData> m_petWarBotDataDict;

	public Dictionary<int, PetWarBotData> PetWarBotDataDict => m_petWarBotDataDict;

    public PetWarBotDataStorage(string path)
    {
        this.Load<PetWarBotDataStorage>(path + PetWarBotDataStorage.m_kPlistFileName, true);
    }

    public override void Load(PList plist)
    {
		m_petWarBotDataDict = new Dictionary<int, PetWarBotData>();
		foreach (var target in plist)
		{
			int id = int.Parse(target.Key);
			m_petWarBotDataDict.Add(id, PetWarBotData.LoadFromPlist((PList)target.Value));
		} 
    }
}
