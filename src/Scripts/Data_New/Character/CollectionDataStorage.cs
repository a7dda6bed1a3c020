/*
 * Loads the collection table into a dictionary of CollectionData keyed by each plist key parsed as
 * an integer.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class CollectionDataStorage : LogicDataStorageBase
{
    private const string m_kPlistFileName = "collection";

    private Dictionary<int, CollectionData> m_collectionDataDict = null;
    public Dictionary<int, CollectionData> CollectionDataDict { get { return m_collectionDataDict; } }

    public CollectionDataStorage(string path)
    {
        Load<CollectionDataStorage>(path + m_kPlistFileName, true);
    }

    public override void Load(PList plist)
    {
        m_collectionDataDict = new Dictionary<int, CollectionData>();

        foreach (KeyValuePair<string, object> kv in plist)
        {
            // int.Parse throws on a non-numeric key, and Add throws when two keys parse to the
            // same number.
            int key = int.Parse(kv.Key);

            CollectionData v_collection = CollectionData.LoadFromPlist((PList)kv.Value);

            m_collectionDataDict.Add(key, v_collection);
        }
    }
}
