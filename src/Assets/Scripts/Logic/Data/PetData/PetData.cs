/*
 * Reads one pet definition and its per-grade stats from a plist entry. `PetData` takes the
 * pet-wide fields and then parses the nested pet_grade array into `PetGradeData` objects keyed by
 * grade. It also flattens the pet_motion array into a float list. `PetGradeData` holds one grade's
 * attack and HP bases with increments, movement values, passive, costs, revive settings and sell
 * reward. `id` is not read here; `PetDataStorage.Load` fills it from the entry key afterwards.
 */
using System;
using System.Collections.Generic;
using PelbeLor.Library;
using UnityEngine;

[Serializable]
public class PetData
{
	/// <summary>
	/// Stays 0 until the storage assigns the entry key.
	/// </summary>
	public int id;
	public int max_grade;
	public string name; // 펫 명칭
	public int pet_type;	// 1.  보통 펫 2.  변화형 펫 3. 특수펫
	public string desc; // 펫 설명 - Icon에서 사용
	public int show_guide; // 도감에 표시
	public int symbol; // 심볼 id
	public int base_grade; // 기본 등급
	public int random_table; // 가챠 확률 테이블 id
	public string texture; // asset bundle name;
	public string portrait;
	public int default_pet; // UI 표시 순서(펫 가챠 시 가챠 펫 출력시 default펫 순서대로 표시)
	public int piercing;
	public int gacha_min_grade;
	public int gacha_max_grade;
	/// <summary>
	/// Keyed by each grade row's own grade value, not by its position in the array.
	/// </summary>
	public Dictionary<int, PetGradeData> gradeData;
	/// <summary>
	/// Shares the monster field name but is filled from the pet_motion key.
	/// </summary>
	public List<float> monster_motion;
	
	public static PetData LoadFromPlist(PList plist)
	{
		PetData data = new PetData();

		data.name = (string)plist["name"];
		data.pet_type = (int)plist["pet_type"];
		data.desc = (string)plist["desc"];
		data.show_guide = (int)plist["show_guide"];
		data.symbol = (int)plist["symbol"];
		data.base_grade = (int)plist["base_grade"];
		data.texture = (string)plist["texture"];
		data.portrait = (string)plist["portrait"];
		// The plist key is "default"; only the field name differs.
		data.default_pet = (int)plist["default"];
		data.max_grade = (int)plist["max_grade"];
		data.random_table = (int)plist["random_table"];
		data.piercing = (int)plist["piercing"];
		// Both gacha grade bounds are optional and fall back to 0 when the key is absent.
		data.gacha_min_grade = plist.ContainsKey("gacha_min_grade") ? (int)plist["gacha_min_grade"] : 0;
		data.gacha_max_grade = plist.ContainsKey("gacha_max_grade") ? (int)plist["gacha_max_grade"] : 0;

		data.gradeData = new Dictionary<int, PetGradeData>();
		var gradeDataList = (List<object>)plist["pet_grade"];
		foreach (var gradeDataValue in gradeDataList)
		{
			var gradeDataTarget = (PList)gradeDataValue;
			var gradeData = PetGradeData.LoadFromPlist(gradeDataTarget);
			// Two rows with the same grade make Dictionary.Add throw.
			data.gradeData.Add(gradeData.grade, gradeData);
		}
		
		
		data.monster_motion = new List<float>();
		var petMotionListValue = (List<object>)plist["pet_motion"];
		foreach (var petMotionListDataValue in petMotionListValue)
		{
			var petMotionListDataTarget = (PList)petMotionListDataValue;
			// Every value of each element dictionary is appended in its enumeration order, so one
			// element can add several timings.
			foreach (var petMotionDataTarget in petMotionListDataTarget)
				data.monster_motion.Add((float)petMotionDataTarget.Value);
		}
		
		return data;
	}
}

public class PetGradeData
{
	// 등급
	public int grade;
	// 최대 레벨
	public int max_level;
	// 공격력
	public double attack;
	public double attack_add;
	// 체력
	public double hp;
	public double hp_add;
	// 공격범위
	public BigInteger attack_range;
	// 공격딜레이
	public BigInteger attack_delay;
	// 이동속도
	public BigInteger move_speed;
	
	// 패시브
	public int passive;
	
	// 레벨업 비용
	public int levelup_cost_type;
	public double levelup_cost;
	public double levelup_cost_add;
	

	// 등급업 비용
	public int gradeup_pet_type;
	public int gradeup_pet_cost;
	public int gradeup_cost_type;
	public double gradeup_cost;
	
	public int revive_cooltime;
	public int revive_cost_type;
	public BigInteger revive_cost;
	
	// 펫 판매 보상
	public int sell_reward_type;
	public double sell_reward;
	
	public static PetGradeData LoadFromPlist(PList plist)
	{
		PetGradeData data = new PetGradeData();

		data.grade = (int)plist["grade"];
		data.max_level = (int)plist["max_level"];
		data.attack = (double)plist["attack"];
		data.attack_add = (double)plist["attack_add"];
		data.hp = (double)plist["hp"];
		data.hp_add = (double)plist["hp_add"];
		// The plist stores these as ints, widened to Int64 for the BigInteger constructor.
		data.attack_range = new BigInteger((Int64)(int)plist["attack_range"]);
		data.attack_delay = new BigInteger((Int64)(int)plist["attack_delay"]);
		data.move_speed = new BigInteger((Int64)(int)plist["move_speed"]);
		
		data.passive = (int)plist["passive"];
		
		data.levelup_cost_type = (int)plist["levelup_cost_type"];
		data.levelup_cost = (double)plist["levelup_cost"];
		data.levelup_cost_add = (double)plist["levelup_cost_add"];
		
		data.gradeup_pet_type = (int)plist["gradeup_pet_type"];
		data.gradeup_pet_cost = (int)plist["gradeup_pet_cost"];
		data.gradeup_cost_type = (int)plist["gradeup_cost_type"];
		data.gradeup_cost = (double)plist["gradeup_cost"];
		
		data.revive_cooltime = (int)plist["revive_cooltime"];
		data.revive_cost_type = (int)plist["revive_cost_type"];
		// The double is formatted with the "0" pattern to a whole-number string and parsed in base
		// 10, so 1500.6 becomes 1501.
		data.revive_cost = new BigInteger(((double)plist["revive_cost"]).ToString("0"), 10);
		
		data.sell_reward_type = (int)plist["sell_reward_type"];
		data.sell_reward = (double)plist["sell_reward"];
		return data;
	}
}
