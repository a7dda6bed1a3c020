/// <summary>
/// Holds one mail template. LoadFromPlist reads name, desc and popup as strings and time_limit as
/// an int from the same-named keys.
/// </summary>
[System.Serializable]
public class MailData {
	public string		name;
	public string		desc;
	public string		popup;
	public int			time_limit;

	public static MailData LoadFromPlist(PList plist)
	{
		MailData data = new MailData();
		data.name = (string)plist["name"];
		data.desc = (string)plist["desc"];
		data.popup = (string)plist["popup"];
		data.time_limit = (int)plist["time_limit"];

		return data;
	}
}
