/*
 * Loads the mail plist into MailData objects keyed by the integer value of each top-level key, for
 * lookup through MailDataDict.
 */
using System.Collections.Generic;

[System.Serializable]
public class MailDataStorage : LogicDataStorageBase {

	private const string m_kPlistFileName = "mail";

	private Dictionary<int, MailData>			m_mailDataDict;

	public MailDataStorage(string path)
	{
		Load<MailDataStorage>(path + m_kPlistFileName, true);
	}

	//-----------------------------------------------------------//
	//  Properties
	//-----------------------------------------------------------//

	public Dictionary<int, MailData> MailDataDict
	{
		get{ return m_mailDataDict; }
	}

	public override void Load (PList plist)
	{
		m_mailDataDict = new Dictionary<int, MailData> ();

		foreach (KeyValuePair<string, object> place in plist) {
			// Every key must parse as an int. Keys such as 7 and 07 collide and make Add throw.
			int placeNo = int.Parse(place.Key);
			m_mailDataDict.Add(placeNo, MailData.LoadFromPlist((PList)place.Value));
		}
	}
}
