/*
 * Loads the gameservice_achivement plist into two views of the same AchivementData objects. One
 * view is keyed by the numeric plist key; the other is grouped first by clear_type and then by
 * that key. Both maps hold the same references, so a change made through one view shows through
 * the other.
 */
using System.Collections.Generic;

/// <summary>
/// Gameservice achivement data storage.
/// </summary>
public class GameserviceAchivementDataStorage : LogicDataStorageBase {

	private const string				m_kPlistFileName		= "gameservice_achivement";
	private Dictionary<int, AchivementData> m_achivementDataDict;
	private Dictionary<int, Dictionary<int, AchivementData>> m_achivementTypeDataDict;	// clear_type, id, data

	public GameserviceAchivementDataStorage(string path)
	{
		Load<GameserviceAchivementDataStorage>(path + m_kPlistFileName, true);
	}

	public Dictionary<int, AchivementData> AchivementDataDict
	{
		get{ return m_achivementDataDict; }
	}

	public Dictionary<int, Dictionary<int, AchivementData>> AchivementTypeDataDict
	{
		get{ return m_achivementTypeDataDict; }
	}

	public override void Load (PList plist)
	{
		m_achivementDataDict = new Dictionary<int, AchivementData> ();
		m_achivementTypeDataDict = new Dictionary<int, Dictionary<int, AchivementData>> ();

		foreach (KeyValuePair<string, object> place in plist) {
			int id = int.Parse(place.Key);
			AchivementData data = AchivementData.LoadFromPlist ((PList)place.Value);
			// int.Parse requires every top-level key to be numeric. Two keys that parse to the
			// same number, such as 1 and 01, make Add throw.
			m_achivementDataDict.Add (id, data);

			// AddData by clear_type
			if (!m_achivementTypeDataDict.ContainsKey (data.clear_type)) {
				m_achivementTypeDataDict.Add (data.clear_type, new Dictionary<int, AchivementData> ());
			}
			m_achivementTypeDataDict [data.clear_type].Add (id, data);
		}
	}
}
