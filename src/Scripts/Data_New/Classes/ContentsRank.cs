/*
 * Loads the rank table and groups ContentsRankData rows by contents_type, then orders each group
 * by rank_type and, within one rank_type, by rank_max. ContentsRankData.LoadFromPlist reads each
 * row, and the plist's own row keys are not used.
 */
using System;
using System.Collections.Generic;


public class ContentsRankDataStorage : LogicDataStorageBase
{
    private const string m_kPlistFileName = "rank";

    private Dictionary<int, List<ContentsRankData>> m_contentsRankDataDict = null;
    public Dictionary<int, List<ContentsRankData>> ContentsRankDataDict { get { return this.m_contentsRankDataDict; } }

    public ContentsRankDataStorage(string path)
    {
        Load<ContentsRankDataStorage>(path + m_kPlistFileName, true);
    }

    public override void Load(PList plist)
    {
        this.m_contentsRankDataDict = new Dictionary<int, List<ContentsRankData>>();

        foreach (KeyValuePair<string, object> kv in plist)
        {
            ContentsRankData v_contentsRankData = ContentsRankData.LoadFromPlist((PList)kv.Value);

            // A group list is created the first time a contents_type appears.
            if (false == this.m_contentsRankDataDict.ContainsKey(v_contentsRankData.contents_type))
                this.m_contentsRankDataDict.Add(v_contentsRankData.contents_type, new List<ContentsRankData>());
            this.m_contentsRankDataDict[v_contentsRankData.contents_type].Add(v_contentsRankData);
        }

        // Example: rows (rank_type 2, max 10), (1, 50) and (1, 5) sort to (1, 5), (1, 50), (2,
        // 10). Rows equal in both fields may end in either order, since List.Sort is not stable.
        foreach (var kv in this.m_contentsRankDataDict)
            kv.Value.Sort(delegate (ContentsRankData x1, ContentsRankData x2)
            {
                if (x1.rank_type != x2.rank_type)
                    return x1.rank_type.CompareTo(x2.rank_type);
                return x1.rank_max.CompareTo(x2.rank_max);
            });
    }
}

[Serializable]
public class ContentsRankData
{
    public int contents_type;
    public int rank_type;
    public int rank_max;
    public int rank_reward;
    public int mail;

    public ContentsRankData()
    {
    }

    public static ContentsRankData LoadFromPlist(PList plist)
    {
        ContentsRankData v_contentsRankValue = new ContentsRankData();

        v_contentsRankValue.contents_type = (int)plist["contents_type"];
        v_contentsRankValue.rank_type = (int)plist["rank_type"];
        v_contentsRankValue.rank_max = (int)plist["rank_max"];
        v_contentsRankValue.rank_reward = (int)plist["rank_reward"];
        v_contentsRankValue.mail = (int)plist["mail"];

        return v_contentsRankValue;
    }
}
