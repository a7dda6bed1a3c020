/*
 * Loads the "store_iap" table into a dictionary of StoreIAPData keyed by integer row id. It also
 * builds a second index from every store product id string back to that row id.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 상점 아이템 테이블 관리 클래스
/// </summary>
[Serializable]
public class StoreIAPDataStorage : LogicDataStorageBase
{
    #region constant member

    private const string m_kPlistFileName = "store_iap";

    #endregion

    #region private member data

    private Dictionary<int, StoreIAPData> m_storeIAPDataDict;
    /// <summary>
    /// Maps each google, google_plus, apple and apple_plus id to the row that first listed it.
    /// </summary>
    private Dictionary<string, int> m_productIds;

    #endregion

    public StoreIAPDataStorage(string path)
    {
        Load<StoreIAPDataStorage>(path + m_kPlistFileName, true);
    }

    #region accessor

    public Dictionary<int, StoreIAPData> StoreIAPDataDict
    {
        get { return m_storeIAPDataDict; }
    }

    public Dictionary<string, int> ProductIds
    {
        get { return m_productIds; }
    }
    #endregion

    public override void Load(PList plist)
    {
        m_storeIAPDataDict = new Dictionary<int, StoreIAPData>();
        m_productIds = new Dictionary<string, int>();

        foreach (var item in plist)
        {
            StoreIAPData iapData = StoreIAPData.LoadFromPlist((PList)item.Value);
            int id = int.Parse(item.Key);
            m_storeIAPDataDict.Add(id, iapData);

            setStoreIAPProductIdDictionary(id, iapData);
        }
    }

    void setStoreIAPProductIdDictionary(int id, StoreIAPData data)
    {
        // If rows 1 and 2 both list google id "gem_100", the entry stays 1, because later
        // duplicates are skipped rather than replacing it. Every id must be non-null, since a
        // Dictionary does not accept null keys.
        if (!m_productIds.ContainsKey(data.google))
        {
            m_productIds.Add(data.google, id);
        }

        if (!m_productIds.ContainsKey(data.google_plus))
        {
            m_productIds.Add(data.google_plus, id);
        }

        if (!m_productIds.ContainsKey(data.apple))
        {
            m_productIds.Add(data.apple, id);
        }

        if (!m_productIds.ContainsKey(data.apple_plus))
        {
            m_productIds.Add(data.apple_plus, id);
        }
    }
}
