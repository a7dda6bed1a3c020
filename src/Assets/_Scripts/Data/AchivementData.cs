/// <summary>
/// Holds one achievement row from a plist. LoadFromPlist unboxes clear_type and clear_goal as int
/// and google, apple and apple_plus as string, so each value must be boxed as exactly that type.
/// </summary>
[System.Serializable]
public class AchivementData
{
	public int			clear_type {get; set;}
	public int			clear_goal {get; set;}
	public string		google {get; set;}
	public string		apple {get; set;}
	public string		apple_plus {get; set;}

	public static AchivementData LoadFromPlist(PList plist)
	{
		AchivementData data = new AchivementData();
		data.clear_type = (int)plist["clear_type"];
		data.clear_goal = (int)plist["clear_goal"];
		data.google = (string)plist["google"];
		data.apple = (string)plist["apple"];
		data.apple_plus = (string)plist["apple_plus"];

		return data;
	}
}
