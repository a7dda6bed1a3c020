/// <summary>
/// Holds one loading tip; LoadFromPlist reads only its desc string.
/// </summary>
[System.Serializable]
public class LoadingTipData {
	public string		desc;

	public static LoadingTipData LoadFromPlist(PList plist)
	{
		LoadingTipData data = new LoadingTipData();
		data.desc = (string)plist["desc"];
		
		return data;
	}
}
