/*
 * Reads one passive_group row: the group and order it belongs to, up to two passive ids, and its
 * skill type, unlock rule and unlock cost.
 */
using System;
using UnityEngine;

[Serializable]
public class PassiveGroupData
{
	public int group_id;
	public int order;
	public int passive_id;
	public int passive_id_2;
	public int skill_type;
	public int open_type;
	public int open_value;
	public int open_cost_type;
	public double open_cost;

	public static PassiveGroupData LoadFromPlist(PList plist)
	{
		var data = new PassiveGroupData();
		data.group_id = (int)plist["group_id"];
		data.order = (int)plist["order"];
		data.passive_id = (int)plist["passive_id"];
		
		// passive_id_2 is the only optional key; when absent it keeps the default 0, so callers
		// can treat 0 as no second passive.
		if (plist.ContainsKey("passive_id_2"))
		{
			data.passive_id_2 = (int)plist["passive_id_2"];
		}
		
		data.skill_type = (int)plist["skill_type"];
		data.open_type = (int)plist["open_type"];
		data.open_value = (int)plist["open_value"];
		data.open_cost_type = (int)plist["open_cost_type"];
		data.open_cost = (double)plist["open_cost"];
		return data;
	}
}
