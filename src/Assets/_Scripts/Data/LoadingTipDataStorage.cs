/*
 * Loads the loadingtip plist into a flat list of LoadingTipData, one per top-level entry, and
 * discards the entry keys.
 */
using System.Collections.Generic;

[System.Serializable]
public class LoadingTipDataStorage : LogicDataStorageBase {

	private const string m_kPlistFileName = "loadingtip";

	private List<LoadingTipData>			m_loadingTipDataList;

	public LoadingTipDataStorage(string path)
	{
		Load<LoadingTipDataStorage>(path + m_kPlistFileName, true);
	}

	//-----------------------------------------------------------//
	//  Properties
	//-----------------------------------------------------------//

	public List<LoadingTipData> LoadingTipDataList
	{
		get{ return m_loadingTipDataList; }
	}

	public override void Load (PList plist)
	{
		m_loadingTipDataList = new List<LoadingTipData>();
		
		foreach (KeyValuePair<string, object> place in plist) {
			// No sort is applied, so the list keeps whatever order the PList enumerates in, and
			// tips with the same text are all kept.
			m_loadingTipDataList.Add( LoadingTipData.LoadFromPlist((PList)place.Value) );
		}
	}
}
