/*
 * Loads the "store_summon" table into two views that hold the same objects. One is a dictionary of
 * rows keyed by id; the other maps each group number to the list of rows in that group.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 상점 영웅 소환 테이블 관리 클래스
/// </summary>
[Serializable]
public class StoreSummonDataStorage : LogicDataStorageBase
{
    #region constant member

    private const string m_kPlistFileName = "store_summon";

    #endregion

    #region private member data

    private Dictionary<int, List<StoreSummonData>> m_storeSummonDataGroupDict;
    private Dictionary<int, StoreSummonData> m_storeSummonDataDict;

    #endregion

    public StoreSummonDataStorage(string path)
    {
        Load<StoreSummonDataStorage>(path + m_kPlistFileName, true);
    }

    #region accessor

    public Dictionary<int, List<StoreSummonData>> StoreSummonGroupDataDict
    {
        get { return m_storeSummonDataGroupDict; }
    }

    public Dictionary<int, StoreSummonData> StoreSummonDataDict
    {
        get { return m_storeSummonDataDict; }
    }

    #endregion

    public override void Load(PList plist)
    {
        m_storeSummonDataGroupDict = new Dictionary<int, List<StoreSummonData>>();
        m_storeSummonDataDict = new Dictionary<int, StoreSummonData>();

        foreach (var item in plist)
        {
            var data = StoreSummonData.LoadFromPlist((PList)item.Value);
            // The id comes from the row key, because LoadFromPlist leaves it unset.
            data.id = int.Parse(item.Key);
            // A group's list is created at its first row and appended to after that. Rows with
            // keys 3 and 7 in group 1 therefore give group 1 the list [3, 7], in enumeration
            // order.
            if (!m_storeSummonDataGroupDict.ContainsKey(data.group))
                m_storeSummonDataGroupDict.Add(data.group, new List<StoreSummonData>());
            m_storeSummonDataGroupDict[data.group].Add(data);
            m_storeSummonDataDict.Add(data.id, data);
        }
    }
}
