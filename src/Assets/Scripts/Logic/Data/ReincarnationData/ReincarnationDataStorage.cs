/*
 * Loads the resurrection table into a dictionary from the numeric key to its `ReincarnationData`.
 * It also records the largest key seen.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ReincarnationDataStorage : LogicDataStorageBase
{
	private const string m_kPlistFileName = "resurrection";

	private Dictionary<int, ReincarnationData> m_reincarnationDataDict;
	/// <summary>
	/// Reset to 0 on every Load, so an empty file or only negative keys leave it at 0.
	/// </summary>
	public int maximumReincarnationDataId;

	public Dictionary<int, ReincarnationData> ReincarnationDataDict => m_reincarnationDataDict;

    public ReincarnationDataStorage(string path)
    {
        this.Load<ReincarnationDataStorage>(path + ReincarnationDataStorage.m_kPlistFileName, true);
    }

    public override void Load(PList plist)
    {
        m_reincarnationDataDict = new Dictionary<int, ReincarnationData>();
		maximumReincarnationDataId = 0;
		foreach (var target in plist)
		{
			int reincarnationId = int.Parse(target.Key);
			m_reincarnationDataDict.Add(reincarnationId, ReincarnationData.LoadFromPlist((PList)target.Value));
			// Example: keys 1, 5, 3 leave 5.
			if (maximumReincarnationDataId < reincarnationId)
			{
				maximumReincarnationDataId = reincarnationId;
			}
		} 
    }
}
