/*
 * Holds one collection row: up to four pet ids, a passive id, and a reward type and cost.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class CollectionData
{
    public List<int> pet_ids;
    public int passive_id;
    public int reward_type;
    public double reward_cost;

    public CollectionData()
    {
    }

    public static CollectionData LoadFromPlist(PList plist)
    {
        CollectionData v_collectionData = new CollectionData();

        v_collectionData.pet_ids = new List<int>();
        for (int i = 1; i <= 4; ++i)
        {
            int id = (int)plist[string.Format("pet_id_{0}", i)];
            // Zero marks an empty slot and is skipped, so pet_ids holds 0 to 4 ids in slot order.
            // For example, slots 1 and 3 set gives two entries.
            if (id != 0)
                v_collectionData.pet_ids.Add(id);
        }

        v_collectionData.passive_id = (int)plist["passive_id"];
        v_collectionData.reward_type = (int)plist["reward_type"];
        v_collectionData.reward_cost = (double)plist["reward_cost"];

        return v_collectionData;
    }
}
