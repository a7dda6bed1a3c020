/*
 * Reads one summon table row into a StoreSummonData by unboxing its integer and string columns by
 * key.
 */
using System;

/// <summary>
/// 상점 영웅 소환 테이블 데이터 구조
/// </summary>
[Serializable]
public class StoreSummonData
{
    #region public member data

    /// <summary>
    /// LoadFromPlist does not read id. StoreSummonDataStorage sets it from the row's key after
    /// loading.
    /// </summary>
    public int id;
    public string name;
    public string desc;
    public string icon;
    public int group;
    public int free_able;
    public int free_cooltime;
    public int product;
    public int count;
    public int gacha_min_grade;
    public int gacha_max_grade;
    public int bonus_type;
    public int bonus_product;
    public int bonus_count;
    public int bonus_gacha_min_grade;
    public int bonus_gacha_max_grade;
    public int cost_type;
    public int cost_value;
    public int open;

    #endregion

    public static StoreSummonData LoadFromPlist(PList plist)
    {
        var data = new StoreSummonData();
        data.group = (int)plist["group"];
        data.name = (string)plist["name"];
        data.desc = (string)plist["desc"];
        data.icon = (string)plist["icon"];
        data.group = (int)plist["group"];
        data.free_able = (int)plist["free_able"];
        data.free_cooltime = (int)plist["free_cooltime"];
        data.product = (int)plist["product"];
        data.count = (int)plist["count"];
        // The four grade columns are optional, and a missing key sets the field to 0. For example,
        // a row without gacha_min_grade and gacha_max_grade ends with both at 0. All other columns
        // are read without such a check.
        data.gacha_min_grade = !plist.ContainsKey("gacha_min_grade") ? 0 : (int)plist["gacha_min_grade"];
        data.gacha_max_grade = !plist.ContainsKey("gacha_max_grade") ? 0 : (int)plist["gacha_max_grade"];
        data.bonus_type = (int)plist["bonus_type"];
        data.bonus_product = (int)plist["bonus_product"];
        data.bonus_count = (int)plist["bonus_count"];
        data.bonus_gacha_min_grade = !plist.ContainsKey("bonus_gacha_min_grade") ? 0 : (int)plist["bonus_gacha_min_grade"];
        data.bonus_gacha_max_grade = !plist.ContainsKey("bonus_gacha_max_grade") ? 0 : (int)plist["bonus_gacha_max_grade"];
        // cost_type, cost_value and the grades are copied as stored, with no range check in this
        // code.
        data.cost_type = (int)plist["cost_type"];
        data.cost_value = (int)plist["cost_value"];
        data.open = (int)plist["open"];

        return data;
    }
}
