/*
 * Reads one pet_status row. It holds the symbol and grade that identify it, the level-up cost
 * settings, and attack and HP bases with add, add_decrease and add_decrease_range values. Every
 * key is required except attack_add_decrease_range.
 */
using System;
using UnityEngine;

[Serializable]
public class PetStatusData
{
	public int symbol;
	public int grade;
	public int levelup_cost_type;
	public double levelup_cost;
	public double levelup_cost_add;
	public double levelup_cost_add_decrease;
	public double levelup_cost_add_decrease_range;
	public double attack;
	public double attack_add;
	public double attack_add_decrease;
	public double attack_add_decrease_range;
	public double hp;
	public double hp_add;
	public double hp_add_decrease;
	public double hp_add_decrease_range;

	public static PetStatusData LoadFromPlist(PList plist)
	{
		var data = new PetStatusData();
		data.symbol = (int)plist["symbol"];
		data.grade = (int)plist["grade"];
		data.levelup_cost_type = (int)plist["levelup_cost_type"];
		data.levelup_cost = (double)plist["levelup_cost"];
		data.levelup_cost_add = (double)plist["levelup_cost_add"];
		data.levelup_cost_add_decrease = (double)plist["levelup_cost_add_decrease"];
		data.levelup_cost_add_decrease_range = (double)plist["levelup_cost_add_decrease_range"];
		data.attack = (double)plist["attack"];
		data.attack_add = (double)plist["attack_add"];
		data.attack_add_decrease = (double)plist["attack_add_decrease"];
		// Absent attack_add_decrease_range leaves 0, while the matching HP range key has no such
		// check.
		if (plist.ContainsKey("attack_add_decrease_range"))
			data.attack_add_decrease_range = (double)plist["attack_add_decrease_range"];
		data.hp = (double)plist["hp"];
		data.hp_add = (double)plist["hp_add"];
		data.hp_add_decrease = (double)plist["hp_add_decrease"];
		data.hp_add_decrease_range = (double)plist["hp_add_decrease_range"];
		return data;
	}
}
