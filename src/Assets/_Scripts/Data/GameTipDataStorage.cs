/*
 * Loads the gametip plist into lists of GameTipData grouped by GameTipType, each list sorted by
 * its order field. Top-level plist keys are ignored: each entry's type field picks its list. Only
 * types that actually occur get a key in the dictionary.
 */
using System.Collections.Generic;

[System.Serializable]
public class GameTipDataStorage : LogicDataStorageBase {

	private const string m_kPlistFileName = "gametip";

	private Dictionary<GameTipType, List<GameTipData>>			m_gameTipDataDict;

	public GameTipDataStorage(string path)
	{
		Load<GameTipDataStorage>(path + m_kPlistFileName, true);
	}

	//-----------------------------------------------------------//
	//  Properties
	//-----------------------------------------------------------//

	public Dictionary<GameTipType, List<GameTipData>> GameTipDataDict
	{
		get{ return m_gameTipDataDict; }
	}

	public override void Load (PList plist)
	{
		m_gameTipDataDict = new Dictionary<GameTipType, List<GameTipData>> ();

		foreach (KeyValuePair<string, object> place in plist) {

			GameTipData data = GameTipData.LoadFromPlist((PList)place.Value);
			// The int is cast to the enum without a range check, so a value outside GameTipType
			// still becomes a key.
			GameTipType type = (GameTipType)data.type;

			if( !m_gameTipDataDict.ContainsKey(type) ) {
				m_gameTipDataDict.Add( type, new List<GameTipData>() );
			}

			m_gameTipDataDict[type].Add(data);
		}

		foreach (KeyValuePair<GameTipType, List<GameTipData>> list in m_gameTipDataDict) {

			list.Value.Sort( (x1, x2) => {
				return x1.order.CompareTo(x2.order);
			});
		}
	}
}
