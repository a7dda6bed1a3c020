/*
 * Loads the DungeonCreatureBatchData plist into a three-level lookup of positions: dungeon type,
 * then player type, then an integer number, each ending in a Vector3. The constructor passes the
 * path plus the file name to the inherited generic Load. The PList override ignores the top-level
 * keys, so only each entry's dungeon, player and number fields decide where its position goes.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DungeonCreatureBatchDataStorage : LogicDataStorageBase {

	private const string			m_kPlistFileName		= "DungeonCreatureBatchData";

	private Dictionary<DungeonType, Dictionary<PlayerType, Dictionary<int, Vector3>>>			m_batchDataDict;

	public DungeonCreatureBatchDataStorage(string path)
	{
		Load<DungeonCreatureBatchDataStorage>(path + m_kPlistFileName, false);
	}

	public Dictionary<DungeonType, Dictionary<PlayerType, Dictionary<int, Vector3>>> BatchDataDict
	{
		get{ return m_batchDataDict; }
	}

	public override void Load (PList plist)
	{
		m_batchDataDict = new Dictionary<DungeonType, Dictionary<PlayerType, Dictionary<int, Vector3>>> ();

		foreach (KeyValuePair<string, object> wave in plist) {
			PList place = (PList)wave.Value;
			DungeonType dungeonType = (DungeonType)((int)place ["dungeon"]);
			if (!m_batchDataDict.ContainsKey (dungeonType)) {
				m_batchDataDict.Add (dungeonType, new Dictionary<PlayerType, Dictionary<int, Vector3>>());
			}
			PlayerType playerType = (PlayerType)((int)place ["player"]);
			if (!m_batchDataDict [dungeonType].ContainsKey (playerType)) {
				m_batchDataDict [dungeonType].Add (playerType, new Dictionary<int, Vector3>());
			}
			// Only posx and posy are read, so z is always 0. Dictionary.Add throws if two entries
			// share the same dungeon, player and number.
			m_batchDataDict [dungeonType] [playerType].Add ((int)place ["number"], new Vector3((float)place ["posx"],(float)place ["posy"]));

		}
	}
}
