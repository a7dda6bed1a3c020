/*
 * Loads the "store" table from path plus the file name and keeps its rows in a dictionary keyed by
 * the row key parsed as an int.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 상점 테이블 관리 클래스
/// </summary>
[Serializable]
public class StoreDataStorage : LogicDataStorageBase
{
    #region constant member

    private const string m_kPlistFileName = "store";

    #endregion

    #region private member data

    private Dictionary<int, StoreData> m_storeDataDict;

    #endregion

    public StoreDataStorage(string path)
    {
        Load<StoreDataStorage>(path + m_kPlistFileName, true);
    }

    #region accessor
    public Dictionary<int, StoreData> StoreDataDict
    {
        get { return m_storeDataDict; }
    }
    #endregion

    public override void Load(PList plist)
    {
        // Load builds a new dictionary on each call. A key that is not an integer makes int.Parse
        // throw, and two keys that parse to the same number make Add throw.
        m_storeDataDict = new Dictionary<int, StoreData>();

        foreach (var item in plist)
        {
            m_storeDataDict.Add(int.Parse(item.Key), StoreData.LoadFromPlist((PList)item.Value));
        }
    }
}
