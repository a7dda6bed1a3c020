/*
 * Loads the "store_product" table and keeps each row as a StoreProductData in a dictionary keyed
 * by the row key parsed as an int.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 상품 테이블 관리 클래스
/// </summary>
[Serializable]
public class StoreProductDataStorage : LogicDataStorageBase
{
    #region constant member

    private const string m_kPlistFileName = "store_product";

    #endregion

    #region private member data

    private Dictionary<int, StoreProductData> m_storeProductDataDict;

    #endregion

    public StoreProductDataStorage(string path)
    {
        Load<StoreProductDataStorage>(path + m_kPlistFileName, true);
    }

    #region accessor

    public Dictionary<int, StoreProductData> StoreProductDataDict
    {
        get { return m_storeProductDataDict; }
    }

    #endregion

    public override void Load(PList plist)
    {
        // A fresh dictionary is made on each Load, so a reload drops rows that are absent from the
        // new table. A repeated numeric key makes Add throw.
        m_storeProductDataDict = new Dictionary<int, StoreProductData>();

        foreach (var item in plist)
        {
            m_storeProductDataDict.Add(int.Parse(item.Key), StoreProductData.LoadFromPlist((PList)item.Value));
        }
    }
}
