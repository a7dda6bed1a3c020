/*
 * Loads the "store_package" table and keeps each row as a StorePackageData in a dictionary keyed
 * by the row key parsed as an int.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 패키지 상품 테이블 관리 클래스
/// </summary>
[Serializable]
public class StorePackageDataStorage : LogicDataStorageBase
{
    #region constant member

    private const string m_kPlistFileName = "store_package";

    #endregion

    #region private member data

    private Dictionary<int, StorePackageData> m_storePackageDataDict;

    #endregion

    public StorePackageDataStorage(string path)
    {
        Load<StorePackageDataStorage>(path + m_kPlistFileName, true);
    }

    #region accessor
    public Dictionary<int, StorePackageData> StorePackageDataDict
    {
        get { return m_storePackageDataDict; }
    }
    #endregion

    public override void Load(PList plist)
    {
        m_storePackageDataDict = new Dictionary<int, StorePackageData>();

        // Rows are added in the PList's enumeration order. A non-numeric key, or a numeric key
        // that repeats, stops the load with an exception.
        foreach (var item in plist)
        {
            m_storePackageDataDict.Add(int.Parse(item.Key), StorePackageData.LoadFromPlist((PList)item.Value));
        }
    }
}
