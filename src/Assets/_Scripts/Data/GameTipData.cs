/// <summary>
/// Holds one game tip row. LoadFromPlist unboxes type and order as int and name, desc and image as
/// string from the same-named keys.
/// </summary>
[System.Serializable]
public class GameTipData {
	public int			type;
	public int			order;
	public string		name;
	public string		desc;
	public string		image;

	public static GameTipData LoadFromPlist(PList plist)
	{
		GameTipData data = new GameTipData();
		data.type = (int)plist["type"];
		data.order = (int)plist["order"];
		data.name = (string)plist["name"];
		data.desc = (string)plist["desc"];
		data.image = (string)plist["image"];

		return data;
	}
}
