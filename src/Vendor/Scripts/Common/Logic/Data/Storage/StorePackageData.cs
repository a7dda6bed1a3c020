/*
 * Reads one package table row into a StorePackageData. It copies the scalar columns and then
 * builds one StorePackageContentData for each element of the store_package_contents array.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 패키지 상품 테이블 데이터 구조
/// </summary>
[Serializable]
public class StorePackageData
{
    #region public member data

    public string name;
    public string desc;
    public int order;
    public int buy_type;
    public int buy_value;
    public string icon;
    public int iap_id;
    public int open;
    public List<StorePackageContentData> contents;

    #endregion

    public static StorePackageData LoadFromPlist( PList plist )
    {
        var data = new StorePackageData();
        data.name = (string) plist[ "name" ];
        data.desc = (string) plist[ "desc" ];
        data.order = (int) plist[ "order" ];
        data.buy_type = (int) plist[ "buy_type" ];
        data.buy_value = (int) plist[ "buy_value" ];
        data.icon = (string) plist[ "icon" ];
        data.iap_id = (int) plist[ "iap_id" ];
        data.open = (int) plist[ "open" ];
        data.contents = new List<StorePackageContentData>();
        // The contents keep the array's order, and each element must be a PList row. An empty
        // array leaves contents as an empty list rather than null.
        foreach ( var content in (List<object>) plist[ "store_package_contents" ] )
        {
            data.contents.Add( StorePackageContentData.LoadFromPlist( (PList) content ) );
        }
        return data;
    }
}
