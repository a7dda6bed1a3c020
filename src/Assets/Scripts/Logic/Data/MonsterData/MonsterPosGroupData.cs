/*
 * Holds one row of the monster_pos_group table: stage bounds, dungeon kind, camera settings and
 * several scaling factors. Rows are read straight from a plist entry with a direct cast for each
 * key, so every key must be present with the expected stored type. `MonsterPosGroupDataStorage`
 * groups these rows by `dungeon_type`, sorts them by `last_stage_id`, and walks them to build
 * per-level multipliers.
 */
using System;
using UnityEngine;
using PelbeLor.Library;

[Serializable]
public class MonsterPosGroupData
{
	/// <summary>
	/// Upper stage bound of the range this row covers; the storage sorts each dungeon's rows by it
	/// and moves to the next row past it.
	/// </summary>
	public int last_stage_id;
	/// <summary>
	/// Cast to DungeonType by the storage to pick the list this row joins.
	/// </summary>
	public int dungeon_type;
	public int monster_count;
	public int background;
	public int camera_type;
	public float camera_size;
	/// <summary>
	/// Per-level attack multiplier; GetAdjustDungeonLevelValue raises it to the number of levels
	/// the row covers.
	/// </summary>
	public double monster_atk_add;
	public double monster_hp_add;
	public double atk_add;
	public double hp_add;
	public double resurrection_add;
	/// <summary>
	/// Percent value; GetNormalDungeonMonsterKillRewardRate multiplies by it times 0.01 once per
	/// level, so 110 means ×1.1 per level.
	/// </summary>
	public double monsterkill_cost_add;
	public int monster_group_id;

	public static MonsterPosGroupData LoadFromPlist(PList plist)
	{
		MonsterPosGroupData data = new MonsterPosGroupData();

		data.last_stage_id = (int)plist["last_stage_id"];
		data.dungeon_type = (int)plist["dungeon_type"];
		data.monster_count = (int)plist["monster_count"];
		data.background = (int)plist["background"];
		data.camera_type = (int)plist["camera_type"];
		data.camera_size = (float)plist["camera_size"];
		data.monster_atk_add = (double)plist["monster_atk_add"];
		data.monster_hp_add = (double)plist["monster_hp_add"];
		data.atk_add = (double)plist["atk_add"];
		data.hp_add = (double)plist["hp_add"];
		data.resurrection_add = (double)plist["resurrection_add"];
		data.monsterkill_cost_add = (double)plist["monsterkill_cost_add"];
		data.monster_group_id = (int)plist["monster_group_id"];
		return data;
	}
}
