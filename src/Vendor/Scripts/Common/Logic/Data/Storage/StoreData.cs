/*
 * Reads one store table row into a StoreData, copying the name and five integer columns from the
 * PList by key.
 */
using System;

/// <summary>
/// 상점 테이블 데이터 구조
/// </summary>
[Serializable]
public class StoreData
{
    #region public member data

    public string name;
    public int product_rate_group_1;
    public int product_count_1;
    public int product_rate_group_2;
    public int product_count_2;
    public int gacha_group;
    #endregion

    public static StoreData LoadFromPlist(PList plist)
    {
        StoreData data = new StoreData();
        data.name = (string)plist["name"];
        // Each (int) cast unboxes the stored object, so a value boxed as any type other than int
        // throws InvalidCastException at load.
        data.product_rate_group_1 = (int)plist["product_rate_group_1"];
        data.product_count_1 = (int)plist["product_count_1"];
        data.product_rate_group_2 = (int)plist["product_rate_group_2"];
        data.product_count_2 = (int)plist["product_count_2"];
        data.gacha_group = (int)plist["gacha_group"];

        return data;
    }
}
