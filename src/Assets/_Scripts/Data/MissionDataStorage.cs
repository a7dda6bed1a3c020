/*
 * Loads the mission plist into MissionData objects keyed by the integer value of each top-level
 * key.
 */
using System.Collections.Generic;

[System.Serializable]
public class MissionDataStorage : LogicDataStorageBase {
	
	private const string m_kPlistFileName = "mission";
	
	private Dictionary<int, MissionData>				m_missionDataDict;
	
	public MissionDataStorage(string path)
	{
		Load<MissionDataStorage>(path + m_kPlistFileName, true);
	}
	
	//-----------------------------------------------------------//
	//  Properties
	//-----------------------------------------------------------//
	
	public Dictionary<int, MissionData> MissionDataDict
	{
		get{ return m_missionDataDict; }
	}
	
	public override void Load (PList plist)
	{
		m_missionDataDict = new Dictionary<int, MissionData>();
		
		foreach (KeyValuePair<string, object> place in plist) {
			int placeNo = int.Parse(place.Key);
			MissionData data = MissionData.LoadFromPlist((PList)place.Value);
			// Writes the key onto the object so that its id equals its dictionary key;
			// LoadFromPlist leaves id at 0.
			data.id = placeNo;
			
			// Two keys that parse to the same int, such as 3 and 03, make Add throw.
			m_missionDataDict.Add(placeNo, data);
		}
	}
}
