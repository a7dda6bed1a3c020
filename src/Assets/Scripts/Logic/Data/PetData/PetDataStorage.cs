/*
 * Loads the pet table into a dictionary from the numeric entry key to its `PetData`, grades
 * included. The constructor joins the folder path with "pet".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PetDataStorage : LogicDataStorageBase
{
	private const string m_kPlistFileName = "pet";

	private Dictionary<int, PetData> m_petDataDict;

	public Dictionary<int, PetData> PetDataDict => m_petDataDict;

	public PetDataStorage(string path)
	{
		this.Load<PetDataStorage>(path + PetDataStorage.m_kPlistFileName, true);
	}

	public override void Load(PList plist)
	{
		m_petDataDict = new Dictionary<int, PetData>();

		foreach (var target in plist)
		{
			int petId = int.Parse(target.Key);
			var data = PetData.LoadFromPlist((PList)target.Value);
			// PetData.LoadFromPlist never reads an id, so the key is copied in here to let a
			// PetData identify itself.
			data.id = petId;
			m_petDataDict.Add(petId, data);
		}
	}
}
