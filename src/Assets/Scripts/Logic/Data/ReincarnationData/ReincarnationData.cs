/*
 * Reads one resurrection row: a resurrection count and the passive group id it links to.
 */
using System;
using UnityEngine;

[Serializable]
public class ReincarnationData
{
	public int resurrection_count;
	public int passive_group;

	public static ReincarnationData LoadFromPlist(PList plist)
	{
		ReincarnationData data = new ReincarnationData();
		data.resurrection_count = (int)plist["resurrection_count"];
		data.passive_group = (int)plist["passive_group"];
		return data;
	}
}
