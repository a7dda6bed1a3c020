/*
 * Holds one mission row read by LoadFromPlist. Every field except id comes from a plist key of the
 * same name, with group stored in Group and goal_count converted to a BigInteger.
 */
using PelbeLor.Library;

[System.Serializable]
public class MissionData {
	/// <summary>
	/// LoadFromPlist does not read this field; MissionDataStorage.Load fills it from the entry's
	/// top-level key.
	/// </summary>
	public int						id;
	public int						type;
	public int 						Group;
	public int						pre_mission;
	public int						open_stage;
	public string					icon;
	public string					desc;
	public int						goal_type;
	public BigInteger				goal_count;
	public int						reward_type;
	public double					reward_count;
	public int						reward_id;

	public static MissionData LoadFromPlist(PList plist)
	{
		MissionData data = new MissionData();
		data.type = (int)plist["type"];

		data.Group = (int)plist["group"];
		data.pre_mission = (int)plist["pre_mission"];
		data.open_stage = (int)plist["open_stage"];
		data.icon = (string)plist["icon"];
		data.desc = (string)plist["desc"];
		data.goal_type = (int)plist["goal_type"];

		// The double is formatted with the 0 pattern, which rounds it to a whole-number string
		// with no exponent; for example, 1.5e12 becomes 1500000000000. That string is passed to
		// BigInteger together with 10.
		data.goal_count = new BigInteger((((double)plist["goal_count"]).ToString("0")), 10);

		data.reward_type = (int)plist["reward_type"];
		data.reward_count = (double)plist["reward_count"];
		data.reward_id = (int)plist["reward_id"];

		return data;
	}
}
