/*
 * Reads one monster group as an ordered list of the nonzero ids stored under keys monster_id1
 * through monster_id20.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MonsterGroupData
{
	public List<int> monsters = null;

	public static MonsterGroupData LoadFromPlist(PList plist)
	{
		MonsterGroupData data = new MonsterGroupData();

		data.monsters = new List<int>();
		// All twenty keys are read and zeros mark empty slots, so slots holding 5, 0, 9 and then
		// zeros give the list [5, 9].
		for (int i = 1; i <= 20; i++)
		{
			int monsterId = (int)plist[string.Format("monster_id{0}", i)];
			if (monsterId != 0)
				data.monsters.Add(monsterId);
		}		
		return data;
	}
}
