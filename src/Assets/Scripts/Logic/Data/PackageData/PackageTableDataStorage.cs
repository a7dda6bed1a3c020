/*
 * Loads package_table into lists keyed by each row's package_id rather than by the plist entry
 * key. Several rows naming the same package end up in one list, in the order the plist enumerates
 * them.
 */
using System.Collections.Generic;

public class PackageTableDataStorage : LogicDataStorageBase
{
	private const string m_kPlistFileName = "package_table";
	
	private Dictionary<int, PackageTableData> m_packageTableDataDict;

	public Dictionary<int, PackageTableData> PackageTableDataDict => m_packageTableDataDict;

    public PackageTableDataStorage(string path)
    {
        this.Load<PackageTableDataStorage>(path + PackageTableDataStorage.m_kPlistFileName, true);
    }

    public override void Load(PList plist)
    {
		m_packageTableDataDict = new Dictionary<int, PackageTableData>();
		foreach (var target in plist)
		{
			var packageTableTargetData = PackageTableTargetData.LoadFromPlist((PList)target.Value);
			// The container is created on the first row seen for a package id, so repeated package
			// ids are expected here and do not throw.
			if (!m_packageTableDataDict.ContainsKey(packageTableTargetData.package_id))
			{
				m_packageTableDataDict.Add(packageTableTargetData.package_id, new PackageTableData());
			}
			
			m_packageTableDataDict[packageTableTargetData.package_id].packageTableTargetList.Add(packageTableTargetData);
		} 
    }
}
