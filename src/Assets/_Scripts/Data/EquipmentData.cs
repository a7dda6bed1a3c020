/// <summary>
/// Describes one equipment tier for a symbol, covering levels start_level to end_level, with weapon
/// and armor names, icons, level-up costs and status values, each with an _add counterpart.
/// LoadFromPlist unboxes every field except dataId from its same-named key, ints as int and numbers
/// as double.
/// </summary>
[System.Serializable]
public class EquipmentData {
	/// <summary>
	/// LoadFromPlist does not read this field. EquipmentDataStorage.Load sets it afterwards from
	/// the entry's top-level plist key.
	/// </summary>
	public int			dataId;
	/// <summary>
	/// Groups tiers: EquipmentDataStorage keys both its tier lists and its maximum levels by this
	/// value.
	/// </summary>
	public int			symbol;
	public int			start_level;
	public int			end_level;
	public string		weapon_name;
	public string		weapon_icon;
	public double		weapon_levelup_cost;
	public double		weapon_levelup_cost_add;
	public double		weapon_status;
	public double		weapon_status_add;
	public string		armor_name;
	public string		armor_icon;
	public double		armor_levelup_cost;
	public double		armor_levelup_cost_add;
	public double		armor_status;
	public double		armor_status_add;

	public static EquipmentData LoadFromPlist(PList plist)
	{
		EquipmentData data = new EquipmentData();
		data.symbol = (int)plist["symbol"];
		data.start_level = (int)plist["start_level"];
		data.end_level = (int)plist["end_level"];
		data.weapon_name = (string)plist["weapon_name"];
		data.weapon_icon = (string)plist["weapon_icon"];
		data.weapon_levelup_cost = (double)plist["weapon_levelup_cost"];
		data.weapon_levelup_cost_add = (double)plist["weapon_levelup_cost_add"];
		data.weapon_status = (double)plist["weapon_status"];
		data.weapon_status_add = (double)plist["weapon_status_add"];
		data.armor_name = (string)plist["armor_name"];
		data.armor_icon = (string)plist["armor_icon"];
		data.armor_levelup_cost = (double)plist["armor_levelup_cost"];
		data.armor_levelup_cost_add = (double)plist["armor_levelup_cost_add"];
		data.armor_status = (double)plist["armor_status"];
		data.armor_status_add = (double)plist["armor_status_add"];
		return data;
	}
}
