/*
 * Loads pet_status into a two-level lookup: first by symbol, then by grade. The plist entry keys
 * are ignored and each row places itself through its own symbol and grade fields.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PetStatusDataStorage : LogicDataStorageBase
{
	private const string m_kPlistFileName = "pet_status";

	private Dictionary<int, Dictionary<int, PetStatusData>> m_petStatusDataDict;

	public Dictionary<int, Dictionary<int, PetStatusData>> PetStatusDataDict => m_petStatusDataDict;

    public PetStatusDataStorage(string path)
    {
        this.Load<PetStatusDataStorage>(path + PetStatusDataStorage.m_kPlistFileName, true);
    }

    public override void Load(PList plist)
    {
        m_petStatusDataDict = new Dictionary<int, Dictionary<int, PetStatusData>>();
		foreach (var target in plist)
		{
			PetStatusData petStatusData = PetStatusData.LoadFromPlist((PList)target.Value);
			// The inner dictionary is created on the first row seen for a symbol.
			if (!m_petStatusDataDict.ContainsKey(petStatusData.symbol))
			{
				m_petStatusDataDict.Add(petStatusData.symbol, new Dictionary<int, PetStatusData>()); 
			}
			
			// The first row for a symbol and grade pair wins; later rows with the same pair are
			// skipped without error.
			if (!m_petStatusDataDict[petStatusData.symbol].ContainsKey(petStatusData.grade))
				m_petStatusDataDict[petStatusData.symbol].Add(petStatusData.grade, petStatusData);
		} 
    }
}
