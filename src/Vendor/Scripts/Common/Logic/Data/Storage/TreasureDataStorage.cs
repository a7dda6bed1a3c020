/*
 * Loads the "treasure" table into a dictionary of TreasureData keyed by the row key parsed as an
 * int, and counts the rows in treasureCount.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 보물 테이블 관리 클래스
/// </summary>
[Serializable]
public class TreasureDataStorage : LogicDataStorageBase
{
    #region constant member

    private const string m_kPlistFileName = "treasure";

    #endregion

    #region private member data

    private Dictionary<int, TreasureData> m_treasureDataDict;
    public int treasureCount = 0;

    #endregion

    public TreasureDataStorage(string path)
    {
        Load<TreasureDataStorage>(path + m_kPlistFileName, true);
    }

    #region accessor

    public Dictionary<int, TreasureData> TreasureDataDict
    {
        get { return m_treasureDataDict; }
    }

    #endregion

    public override void Load(PList plist)
    {
        m_treasureDataDict = new Dictionary<int, TreasureData>();
        // The count is reset before the loop and raised after each successful Add, so after a full
        // load it equals TreasureDataDict.Count.
        treasureCount = 0;

        foreach (KeyValuePair<string, object> item in plist)
        {
            m_treasureDataDict.Add(int.Parse(item.Key), TreasureData.LoadFromPlist((PList)item.Value));
            treasureCount++;
        }
    }
}
