/*
 * Reads one weighted random table. Each table in the file is an array of rows, each row a plist
 * with a ratio, a target, an option and a count. Every row becomes a tuple of its ratio and the
 * full row, kept in array order. No total is summed and no normalising happens here.
 */
using System;
using System.Collections.Generic;
using PelbeLor.Library;
using UnityEngine;

[Serializable]
public class RandomTableData
{
	/// <summary>
	/// The tuple's first item repeats targetData.ratio so the ratio is at hand next to each row.
	/// </summary>
	public List<PelbeLor.Library.Tuple<int, RandomTableTargetData>> probList;

	/// <summary>
	/// Takes the raw array rather than a PList because each table entry is a list of rows.
	/// </summary>
	public static RandomTableData LoadFromPlist(List<object> targetList)
	{
		var data = new RandomTableData();
		data.probList = new List<PelbeLor.Library.Tuple<int, RandomTableTargetData>>();
		foreach (var targetValue in targetList)
		{
			var target = (PList)targetValue;
			var targetData = RandomTableTargetData.LoadFromPlist(target);
			data.probList.Add(new PelbeLor.Library.Tuple<int, RandomTableTargetData>(targetData.ratio, targetData));
		}

		return data;
	}
}

[Serializable]
public class RandomTableTargetData
{
	public int ratio;
	public int target;
	public int option;
	public double count;

	public static RandomTableTargetData LoadFromPlist(PList plist)
	{
		var data = new RandomTableTargetData();
		data.ratio = (int)plist["ratio"];
		data.target = (int)plist["target"];
		data.option = (int)plist["option"];
		data.count = (double)plist["count"];
		return data;
	}
}
