/*
 * Holds the game's global tuning values, read from a single plist in which every setting is its
 * own entry with a value key. LoadFromPlist fills every field in one pass and unboxes each value
 * as double. Three story-battle timers fall back to fixed numbers when their entries are absent;
 * every other entry is read without a check. Two maps keyed 1 to 6 and one map keyed by
 * OpenContentType are built from numbered or renamed entries. GlobalValueDataStorage wraps the
 * result and tests its status_apply flags.
 */
using System.Collections.Generic;

[System.Serializable]
public class GlobalValueData {
	/// <summary>
	/// Every setting here is a double, even ones used as counts, prices or on-off flags, because
	/// each plist value is unboxed as double. Integral uses must convert the value or compare it as
	/// a double.
	/// </summary>
	public double pet_inventory_default;
	public double pet_inventory_add_price;
	public double pet_inventory_add_count;
	public double pet_inventory_max;
	public double treasure_inventory_default;
	public double treasure_inventory_add_price;
	public double treasure_inventory_add_count;
	public double treasure_inventory_max;
	public double pet_buylist_autoreset_time;
	public double pet_buylist_autoreset_price;

	public double pet_characterdie_debuff_atk;
	public double pet_characterdie_debuff_hp;

	public double resurrection_min_stage;
	public double resurrection_x2_cost;

	/// <summary>
	/// Soulstone, gold, gradeup and event battles each have the same trio of energy_max,
	/// recharge_time and stage_timer. Each also has an energy reset cost and a revive cost, which
	/// are declared further down.
	/// </summary>
	public double battle_soulstone_energy_max;
	public double battle_soulstone_recharge_time;
	public double battle_soulstone_stage_timer;

	public double battle_gold_energy_max;
	public double battle_gold_recharge_time;
	public double battle_gold_stage_timer;

	public double battle_gradeup_energy_max;
	public double battle_gradeup_recharge_time;
	public double battle_gradeup_stage_timer;

	/// <summary>
	/// Holds exactly seven entries, one for each OpenContentType added in LoadFromPlist, so looking
	/// up any other OpenContentType value finds no key.
	/// </summary>
	public Dictionary<OpenContentType, double> openContentCondition;

	public double battle_gold_reward_min;

	public double character_revive_cooltime;
	public double character_revive_cost;

	public double treasure_buylist_autoreset_time;
	public double treasure_buylist_autoreset_price;
	/// <summary>
	/// Soulstone, gold and gradeup revive costs each come as a base cost plus an increment. Story
	/// and event battles have only a base revive cost.
	/// </summary>
	public double battle_story_revive_cost;
	public double battle_soulstone_revive_cost_increment;
	public double battle_soulstone_revive_cost;
	public double battle_gold_revive_cost;
	public double battle_gold_revive_cost_increment;
	public double battle_gradeup_revive_cost_increment;
	public double battle_gradeup_revive_cost;
	public double auto_revive_time;

	public double collection_treasure_reward_type;
	public double collection_treasure_reward_dafult;
	public double collection_pet_reward_type;
	/// <summary>
	/// Keyed by grade 1 through 6, with no key 0. Each grade reads its own numbered entry, so grade
	/// 2 comes from collection_pet_reward_dafult_2.
	/// </summary>
	public Dictionary<int, double> collection_pet_reward_dafult_Grade;

	public double battle_soulstone_energy_reset_cost;
	public double battle_gold_energy_reset_cost;
	public double battle_gradeup_energy_reset_cost;

	public double offline_limitstage_value;
	public double offline_stagetime_value;
	public double offline_stagegold_value;
	public double offline_limitstage_value_1_endtime;
	public double offline_limitstage_value_1_starttime;
	public double store_ads_gold_value;

	/// <summary>
	/// The three game-speed buttons are separate fields, not a map, read from
	/// popup_gamespeed_button_1 through popup_gamespeed_button_3.
	/// </summary>
	public double popup_gamespeed_button_1;
	public double popup_gamespeed_button_2;
	public double popup_gamespeed_button_3;

	public double popup_atkup_button_1;

	public double popup_hpup_button_1;

	public double resurrection_fever_gamespeed;

	/// <summary>
	/// This and the two fields below are the only settings that still load when their plist entry
	/// is absent. The fallback values are set in LoadFromPlist.
	/// </summary>
	public double battle_story_stage_timer;

	public double battle_story_stage_timer_enemy_atk;

	public double battle_story_stage_timer_enemy_atkspeed;

	public double reset_day_rank_stage;

	/// <summary>
	/// The seven passive values are separate fields read from monsterbattle_passive_1 through
	/// monsterbattle_passive_7, not a map. Adding another passive takes both a new field and a new
	/// read.
	/// </summary>
	public double	monsterbattle_passive_1;
	public double	monsterbattle_passive_2;
	public double	monsterbattle_passive_3;
	public double	monsterbattle_passive_4;
	public double	monsterbattle_passive_5;
	public double	monsterbattle_passive_6;
	public double	monsterbattle_passive_7;
	public double	monsterbattle_object_hp;

	public double pvp_score_default;
	public double pvp_score_atk_victory_default;
	public double pvp_score_victory_range;
	public double pvp_score_victory_add;
	public double pvp_score_victory_min;

	public double pvp_match_search_cost;
	public double pvp_match_score_range;
	public double pvp_match_score_range_add;

	public double pvp_energy_max;
	public double pvp_energy_recharge_time;
	public double pvp_energy_recharge_cost;

	public double pvp_battle_time;
	public double pvp_energy_recharge_ads_cost;

	/// <summary>
	/// Keyed 1 through 6 and built like collection_pet_reward_dafult_Grade, from
	/// pvp_party_value_pet_1 to pvp_party_value_pet_6. A lookup with 0 or 7 finds no key.
	/// </summary>
	public Dictionary<int, double> pvp_party_value_pet;

	public double pet_grade_status_rate;

	public double character_level_equipment_rate;

	/// <summary>
	/// These three fields act as flags.
	/// GlobalValueDataStorage.CheckEnableCharacterEquipmentStatDungeon tests each one with == 1, so
	/// only exactly 1.0 switches its group on; 0, 2 and 0.5 all count as off. status_apply_pvp
	/// gates DungeonType.kPet there.
	/// </summary>
	public double status_apply_battle_total;
	public double status_apply_battle_monsterattack;
	public double status_apply_pvp;

	public double offline_apply_time_value;

	public double battle_event_energy_max;
	public double battle_event_recharge_time;
	public double battle_event_stage_timer;

	public double battle_event_energy_reset_cost;

	public double battle_event_revive_cost;

	public static GlobalValueData LoadFromPlist(PList plist)
	{
		// Each read casts the top-level entry to PList, takes its value key and unboxes the result
		// as double. The reads are independent, so their order, which differs from the field
		// order, has no effect. Unboxing needs a boxed double, so an entry stored as an integer
		// fails the cast.
		GlobalValueData data = new GlobalValueData();

		data.battle_soulstone_energy_reset_cost = (double)((PList)plist ["battle_soulstone_energy_reset_cost"]) ["value"];
		data.battle_gold_energy_reset_cost = (double)((PList)plist ["battle_gold_energy_reset_cost"]) ["value"];
		data.battle_gradeup_energy_reset_cost = (double)((PList)plist ["battle_gradeup_energy_reset_cost"]) ["value"];

		data.treasure_buylist_autoreset_time = (double)((PList)plist ["treasure_buylist_autoreset_time"]) ["value"];
		data.treasure_buylist_autoreset_price = (double)((PList)plist ["treasure_buylist_autoreset_price"]) ["value"];
		data.battle_story_revive_cost = (double)((PList)plist ["battle_story_revive_cost"]) ["value"];
		data.battle_soulstone_revive_cost_increment = (double)((PList)plist["battle_soulstone_revive_cost_increment"]) ["value"];
		data.battle_soulstone_revive_cost = (double)((PList)plist ["battle_soulstone_revive_cost"]) ["value"];
		data.battle_gold_revive_cost = (double)((PList)plist ["battle_gold_revive_cost"]) ["value"];
		data.battle_gold_revive_cost_increment = (double)((PList)plist ["battle_gold_revive_cost_increment"]) ["value"];
		data.battle_gradeup_revive_cost_increment = (double)((PList)plist ["battle_gradeup_revive_cost_increment"]) ["value"];
		data.battle_gradeup_revive_cost = (double)((PList)plist ["battle_gradeup_revive_cost"]) ["value"];
		data.auto_revive_time = (double)((PList)plist ["auto_revive_time"]) ["value"];

		data.collection_treasure_reward_type = (double)((PList)plist ["collection_treasure_reward_type"]) ["value"];
		data.collection_treasure_reward_dafult = (double)((PList)plist ["collection_treasure_reward_dafult"]) ["value"];
		data.collection_pet_reward_type = (double)((PList)plist ["collection_pet_reward_type"]) ["value"];
		// Grades are added in order 1 to 6, with string.Format building each key; for i = 4 the
		// key is collection_pet_reward_dafult_4. All six entries are read without a ContainsKey
		// check.
		data.collection_pet_reward_dafult_Grade = new Dictionary<int, double> ();
		for (int i = 1; i <= 6; i++) {
			data.collection_pet_reward_dafult_Grade.Add (i, (double)((PList)plist [string.Format ("collection_pet_reward_dafult_{0}", i)]) ["value"]);
		}

		data.pet_inventory_default = (double)((PList)plist ["pet_inventory_default"]) ["value"];
		data.pet_inventory_add_price = (double)((PList)plist ["pet_inventory_add_price"]) ["value"];
		data.pet_inventory_add_count = (double)((PList)plist ["pet_inventory_add_count"]) ["value"];
		data.pet_inventory_max = (double)((PList)plist ["pet_inventory_max"]) ["value"];
		data.treasure_inventory_default = (double)((PList)plist ["treasure_inventory_default"]) ["value"];
		data.treasure_inventory_add_price = (double)((PList)plist ["treasure_inventory_add_price"]) ["value"];
		data.treasure_inventory_add_count = (double)((PList)plist ["treasure_inventory_add_count"]) ["value"];
		data.treasure_inventory_max = (double)((PList)plist ["treasure_inventory_max"]) ["value"];
		data.pet_buylist_autoreset_time = (double)((PList)plist ["pet_buylist_autoreset_time"]) ["value"];
		data.pet_buylist_autoreset_price = (double)((PList)plist ["pet_buylist_autoreset_price"]) ["value"];

		data.resurrection_min_stage = (double)((PList)plist ["resurrection_min_stage"]) ["value"];
		data.resurrection_x2_cost = (double)((PList)plist ["resurrection_x2_cost"]) ["value"];

		data.battle_soulstone_energy_max = (double)((PList)plist ["battle_soulstone_energy_max"]) ["value"];
		data.battle_soulstone_recharge_time = (double)((PList)plist ["battle_soulstone_recharge_time"]) ["value"];
		data.battle_soulstone_stage_timer = (double)((PList)plist ["battle_soulstone_stage_timer"]) ["value"];

		data.battle_gold_energy_max = (double)((PList)plist ["battle_gold_energy_max"]) ["value"];
		data.battle_gold_recharge_time = (double)((PList)plist ["battle_gold_recharge_time"]) ["value"];
		data.battle_gold_stage_timer = (double)((PList)plist ["battle_gold_stage_timer"]) ["value"];

		data.battle_gradeup_energy_max = (double)((PList)plist ["battle_gradeup_energy_max"]) ["value"];
		data.battle_gradeup_recharge_time = (double)((PList)plist ["battle_gradeup_recharge_time"]) ["value"];
		data.battle_gradeup_stage_timer = (double)((PList)plist ["battle_gradeup_stage_timer"]) ["value"];

		data.battle_gold_reward_min = (double)((PList)plist ["battle_gold_reward_min"]) ["value"];

		data.character_revive_cooltime = (double)((PList)plist ["character_revive_cooltime"]) ["value"];
		data.character_revive_cost = (double)((PList)plist ["character_revive_cost"]) ["value"];

		data.pet_characterdie_debuff_atk = (double)((PList)plist ["pet_characterdie_debuff_atk"]) ["value"];
		data.pet_characterdie_debuff_hp = (double)((PList)plist ["pet_characterdie_debuff_hp"]) ["value"];

		// The plist keys do not simply repeat the enum names: CharacterPassive reads
		// open_count_charpassive and PvP reads open_count_battle. The other five use the
		// lower-case type name after open_count_. Each OpenContentType is added once, so Add never
		// meets a duplicate.
		data.openContentCondition = new Dictionary<OpenContentType, double> ();
		data.openContentCondition.Add (OpenContentType.Equipment, (double)((PList)plist ["open_count_equipment"]) ["value"]);
		data.openContentCondition.Add (OpenContentType.CharacterPassive, (double)((PList)plist ["open_count_charpassive"]) ["value"]);
		data.openContentCondition.Add (OpenContentType.Pet, (double)((PList)plist ["open_count_pet"]) ["value"]);
		data.openContentCondition.Add (OpenContentType.Treasure, (double)((PList)plist ["open_count_treasure"]) ["value"]);
		data.openContentCondition.Add (OpenContentType.Dungeon, (double)((PList)plist ["open_count_dungeon"]) ["value"]);
		data.openContentCondition.Add (OpenContentType.PvP, (double)((PList)plist ["open_count_battle"]) ["value"]);
		data.openContentCondition.Add (OpenContentType.Store, (double)((PList)plist ["open_count_store"]) ["value"]);

		data.offline_limitstage_value = (double)((PList)plist ["offline_limitstage_value"]) ["value"];
		data.offline_stagetime_value = (double)((PList)plist ["offline_stagetime_value"]) ["value"];
		data.offline_stagegold_value = (double)((PList)plist ["offline_stagegold_value"]) ["value"];
		data.offline_limitstage_value_1_endtime = (double)((PList)plist ["offline_limitstage_value_1_endtime"]) ["value"];
		data.offline_limitstage_value_1_starttime = (double)((PList)plist ["offline_limitstage_value_1_starttime"]) ["value"];
		data.store_ads_gold_value = (double)((PList)plist ["store_ads_gold_value"]) ["value"];

		data.popup_gamespeed_button_1 = (double)((PList)plist ["popup_gamespeed_button_1"]) ["value"];
		data.popup_gamespeed_button_2 = (double)((PList)plist ["popup_gamespeed_button_2"]) ["value"];
		data.popup_gamespeed_button_3 = (double)((PList)plist ["popup_gamespeed_button_3"]) ["value"];

		data.popup_atkup_button_1 = (double)((PList)plist ["popup_atkup_button_1"]) ["value"];

		data.popup_hpup_button_1 = (double)((PList)plist ["popup_hpup_button_1"]) ["value"];

		data.resurrection_fever_gamespeed = (double)((PList)plist ["resurrection_fever_gamespeed"]) ["value"];

		// Only these three settings are guarded with ContainsKey. If an entry is missing, the
		// stage timer falls back to 30, enemy_atk to 2 and enemy_atkspeed to 1.1. If it is
		// present, the plist value is used even when it is 0.
		if (plist.ContainsKey ("battle_story_stage_timer")) {
			data.battle_story_stage_timer = (double)((PList)plist ["battle_story_stage_timer"]) ["value"];
		} else {
			data.battle_story_stage_timer = 30;
		}

		if (plist.ContainsKey ("battle_story_stage_timer_enemy_atk")) {
			data.battle_story_stage_timer_enemy_atk = (double)((PList)plist ["battle_story_stage_timer_enemy_atk"]) ["value"];
		} else {
			data.battle_story_stage_timer_enemy_atk = 2;
		}

		if (plist.ContainsKey ("battle_story_stage_timer_enemy_atkspeed")) {
			data.battle_story_stage_timer_enemy_atkspeed = (double)((PList)plist ["battle_story_stage_timer_enemy_atkspeed"]) ["value"];
		} else {
			data.battle_story_stage_timer_enemy_atkspeed = 1.1;
		}

		// Read without the ContainsKey guard used just above, like every entry that follows.
		data.reset_day_rank_stage = (double)((PList)plist ["reset_day_rank_stage"]) ["value"];

		data.monsterbattle_passive_1 = (double)((PList)plist ["monsterbattle_passive_1"]) ["value"];
		data.monsterbattle_passive_2 = (double)((PList)plist ["monsterbattle_passive_2"]) ["value"];
		data.monsterbattle_passive_3 = (double)((PList)plist ["monsterbattle_passive_3"]) ["value"];
		data.monsterbattle_passive_4 = (double)((PList)plist ["monsterbattle_passive_4"]) ["value"];
		data.monsterbattle_passive_5 = (double)((PList)plist ["monsterbattle_passive_5"]) ["value"];
		data.monsterbattle_passive_6 = (double)((PList)plist ["monsterbattle_passive_6"]) ["value"];
		data.monsterbattle_passive_7 = (double)((PList)plist ["monsterbattle_passive_7"]) ["value"];
		data.monsterbattle_object_hp = (double)((PList)plist ["monsterbattle_object_hp"]) ["value"];

		data.pvp_score_default = (double)((PList)plist ["pvp_score_default"]) ["value"];
		data.pvp_score_atk_victory_default = (double)((PList)plist ["pvp_score_atk_victory_default"]) ["value"];
		data.pvp_score_victory_range = (double)((PList)plist ["pvp_score_victory_range"]) ["value"];
		data.pvp_score_victory_add = (double)((PList)plist ["pvp_score_victory_add"]) ["value"];
		data.pvp_score_victory_min = (double)((PList)plist ["pvp_score_victory_min"]) ["value"];

		data.pvp_match_search_cost = (double)((PList)plist ["pvp_match_search_cost"]) ["value"];
		data.pvp_match_score_range = (double)((PList)plist ["pvp_match_score_range"]) ["value"];
		data.pvp_match_score_range_add = (double)((PList)plist ["pvp_match_score_range_add"]) ["value"];

		data.pvp_energy_max = (double)((PList)plist ["pvp_energy_max"]) ["value"];
		data.pvp_energy_recharge_time = (double)((PList)plist ["pvp_energy_recharge_time"]) ["value"];
		data.pvp_energy_recharge_cost = (double)((PList)plist ["pvp_energy_recharge_cost"]) ["value"];

		data.pvp_battle_time = (double)((PList)plist ["pvp_battle_time"]) ["value"];
		data.pvp_energy_recharge_ads_cost = (double)((PList)plist ["pvp_energy_recharge_ads_cost"]) ["value"];

		// Uses the same numbered-key pattern as the collection grades: i = 1 reads
		// pvp_party_value_pet_1, up to i = 6.
		data.pvp_party_value_pet = new Dictionary<int, double> ();
		for (int i = 1; i <= 6; i++) {
			data.pvp_party_value_pet.Add (i, (double)((PList)plist [string.Format ("pvp_party_value_pet_{0}", i)]) ["value"]);
		}

		data.pet_grade_status_rate = (double)((PList)plist ["pet_grade_status_rate"]) ["value"];

		data.character_level_equipment_rate = (double)((PList)plist ["character_level_equipment_rate"]) ["value"];

		data.status_apply_battle_total = (double)((PList)plist ["status_apply_battle_total"]) ["value"];
		data.status_apply_battle_monsterattack = (double)((PList)plist ["status_apply_battle_monsterattack"]) ["value"];
		data.status_apply_pvp = (double)((PList)plist ["status_apply_pvp"]) ["value"];

		data.offline_apply_time_value = (double)((PList)plist ["offline_apply_time_value"]) ["value"];

		data.battle_event_energy_max = (double)((PList)plist ["battle_event_energy_max"]) ["value"];
		data.battle_event_recharge_time = (double)((PList)plist ["battle_event_recharge_time"]) ["value"];
		data.battle_event_stage_timer = (double)((PList)plist ["battle_event_stage_timer"]) ["value"];
		data.battle_event_energy_reset_cost = (double)((PList)plist ["battle_event_energy_reset_cost"]) ["value"];
		data.battle_event_revive_cost = (double)((PList)plist ["battle_event_revive_cost"]) ["value"];

		// Each call builds a fresh object, so loading twice gives two independent instances, each
		// with its own maps.
		return data;
	}
}
