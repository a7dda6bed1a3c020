/// <summary>
/// Loads the global_value plist into one GlobalValueData object and answers whether character
/// equipment stats apply in a given dungeon. Load hands all parsing to
/// GlobalValueData.LoadFromPlist. The check reads that object's status_apply flags, so for any type
/// other than kNormal it needs Load to have run first.
/// </summary>
[System.Serializable]
public class GlobalValueDataStorage : LogicDataStorageBase {

	private const string m_kPlistFileName = "global_value";
	private GlobalValueData				m_globalValueData;

	public GlobalValueDataStorage(string path)
	{
		Load<GlobalValueDataStorage>(path + m_kPlistFileName, true);
	}

	//-----------------------------------------------------------//
	//  Properties
	//-----------------------------------------------------------//
	public GlobalValueData GlobalValueData
	{
		get{ return m_globalValueData; }
	}

	public override void Load (PList plist)
	{
		m_globalValueData = global::GlobalValueData.LoadFromPlist (plist);
	}

	public bool		CheckEnableCharacterEquipmentStatDungeon(DungeonType type)
	{
		if (type == DungeonType.kNormal) {
			return true;
		}

		// kNormal always passes. Otherwise a flag of exactly 1 enables its group; for example,
		// status_apply_battle_total = 1 with kGold returns true. A type not listed, or a flag of
		// 0, falls through to false.
		if (m_globalValueData.status_apply_battle_total == 1) {
			if (type == DungeonType.kSoulStone || type == DungeonType.kGold || type == DungeonType.kHammer || type == DungeonType.kSword || type == DungeonType.kBow || type == DungeonType.kWand) {
				return true;
			}
		}
		if (m_globalValueData.status_apply_battle_monsterattack == 1) {
			if (type == DungeonType.kMonsterAttack) {
				return true;
			}
		}
		if (m_globalValueData.status_apply_pvp == 1) {
			if (type == DungeonType.kPet) {
				return true;
			}
		}

		return false;
	}
}
