/*
 * Groups package contents. `PackageTableData` is only the list of rows sharing one `package_id`.
 * Each `PackageTableTargetData` row reads its package id, type, id and count directly from one
 * plist entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PackageTableData
{
	/// <summary>
	/// Created empty by the constructor so the storage can append rows without null checks.
	/// </summary>
	public List<PackageTableTargetData> packageTableTargetList; 

	public PackageTableData()
	{
		packageTableTargetList = new List<PackageTableTargetData>();
	}
}


public class PackageTableTargetData
{
	public int package_id;
	public int type;
	public int id;
	public double count;

	public static PackageTableTargetData LoadFromPlist(PList plist)
	{
		PackageTableTargetData data = new PackageTableTargetData();

		data.package_id = (int)plist["package_id"];
		data.type = (int)plist["type"];
		data.id = (int)plist["id"];
		data.count = (double)plist["count"];
		
		return data;
	}
}
