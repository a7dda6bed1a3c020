/*
 * Reads one product table row into a StoreProductData. Most columns are unboxed integers, name and
 * icon are strings, and the start and end columns are parsed from text into DateTime values.
 */
using System;

/// <summary>
/// 상품 테이블 데이터 구조
/// </summary>
[Serializable]
public class StoreProductData
{
    #region public member data

    public int store_id;
    public string name;
    public int type;
    public int type_id;
    public int count;
    public int bonus_type;
    public int bonus_type_id;
    public int bonus_count;
    public int rate_group;
    public int rate;
    public int cost_type;
    public int cost_value;
    public int stock_type;
    public int stock;
    public string icon;
    public int cost_cooltime;
    public DateTime start_time;
    public DateTime end_time;
    public int open;

    #endregion

    public static StoreProductData LoadFromPlist(PList plist)
    {
        var data = new StoreProductData();
        data.store_id = (int)plist["store_id"];
        data.name = (string)plist["name"];
        data.type = (int)plist["type"];
        data.type_id = (int)plist["type_id"];
        data.count = (int)plist["count"];
        data.bonus_type = (int)plist["bonus_type"];
        data.bonus_type_id = (int)plist["bonus_type_id"];
        data.bonus_count = (int)plist["bonus_count"];
        data.rate_group = (int)plist["rate_group"];
        data.rate = (int)plist["rate"];
        data.cost_type = (int)plist["cost_type"];
        data.cost_value = (int)plist["cost_value"];
        data.stock_type = (int)plist["stock_type"];
        data.stock = (int)plist["stock"];
        data.icon = (string)plist["icon"];
        data.cost_cooltime = (int)plist["cost_cooltime"];
        // Convert.ToDateTime parses with the current culture, so the same text can read
        // differently on devices that use another date order. A null string gives
        // DateTime.MinValue, and unparsable text throws FormatException.
        data.start_time = Convert.ToDateTime((string) plist["start_time"]);
        data.end_time = Convert.ToDateTime( (string) plist["end_time"] );
        data.open = (int) plist["open"];

        return data;
    }
}
