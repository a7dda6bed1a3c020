/*
 * Loads the equipment plist into per-symbol lists of EquipmentData tiers and records each symbol's
 * highest end_level. Load stamps each entry with its numeric plist key as dataId and adds it to
 * its symbol's list. It then sorts every list by start_level, so GetCurrentEquipmentData scans the
 * tiers in ascending order.
 */
using System.Collections.Generic;

[System.Serializable]
public class EquipmentDataStorage : LogicDataStorageBase {

	private const string m_kPlistFileName = "equipment";
	
	// symbol, List<EquipmentData>
	private Dictionary<int, List<EquipmentData>>				m_equipmentDataDict;
	/// <summary>
	/// For each symbol, the largest end_level among its tiers. It starts from 0, so a symbol whose
	/// tiers all end below 1 keeps 0.
	/// </summary>
	private Dictionary<int, int>								m_equipmentMaxLevelDict;

	public EquipmentDataStorage(string path)
	{
		Load<EquipmentDataStorage>(path + m_kPlistFileName, true);
	}

	//-----------------------------------------------------------//
	//  Properties
	//-----------------------------------------------------------//

	public Dictionary<int, List<EquipmentData>> EquipmentDataDict
	{
		get{ return m_equipmentDataDict; }
	}

	public Dictionary<int, int> EquipmentMaxLevelDict
	{
		get{ return m_equipmentMaxLevelDict; }
	}

	public override void Load (PList plist)
	{
		m_equipmentDataDict = new Dictionary<int, List<EquipmentData>>();
		m_equipmentMaxLevelDict = new Dictionary<int, int> ();

		foreach (KeyValuePair<string, object> place in plist) {
			int placeNo = int.Parse(place.Key);
			EquipmentData data = EquipmentData.LoadFromPlist((PList)place.Value);
			data.dataId = placeNo;

			if( !m_equipmentDataDict.ContainsKey(data.symbol) ) {
				m_equipmentDataDict.Add(data.symbol, new List<EquipmentData>());
			}
			m_equipmentDataDict[data.symbol].Add(data);

			if( !m_equipmentMaxLevelDict.ContainsKey(data.symbol) ) {
				m_equipmentMaxLevelDict.Add(data.symbol, 0);
			}
			if( m_equipmentMaxLevelDict[data.symbol] < data.end_level ) {
				m_equipmentMaxLevelDict[data.symbol] = data.end_level;
			}
		}
		
		foreach (KeyValuePair<int, List<EquipmentData>> symbol in m_equipmentDataDict) {
			symbol.Value.Sort ((x1, x2) => {
				return x1.start_level.CompareTo (x2.start_level);
			});
		}
	}

	public EquipmentData GetCurrentEquipmentData(int symbol, int equipmentLevel)
	{
		// Returns the first tier, in start_level order, whose inclusive range holds the level. For
		// example, with tiers 1-10 and 11-20, level 15 gets the second tier.
		for (int i=0; i<m_equipmentDataDict[symbol].Count; i++) {
			if (m_equipmentDataDict [symbol] [i].start_level <= equipmentLevel && m_equipmentDataDict [symbol] [i].end_level >= equipmentLevel) {
				return m_equipmentDataDict [symbol] [i];
			}
		}

		// When no tier matches, because of a gap or a level past every range, this falls back to
		// the tier with the highest start_level. An unknown symbol throws on the dictionary
		// lookup.
		return m_equipmentDataDict [symbol] [m_equipmentDataDict [symbol].Count - 1];
	}
}
