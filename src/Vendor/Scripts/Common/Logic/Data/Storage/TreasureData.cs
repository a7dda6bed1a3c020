using System;

/// <summary>
/// 보물 테이블 데이터 구조
/// </summary>
[Serializable]
public class TreasureData
{
    #region public member data

    public string name;                 //보물명
    public int show_guide;              //도감에 표시할지
    public int passive;                 //패시브 타입
    public int buy_cost_type;           //판매시 비용 타입
    public double buy_cost;             //판매시 비용 수치
    public string icon;                 //아이콘
    public int default_treasure;        //게임 초기 보유 보물 여부
    public int sell_reward_type;        //팔았을때 돌려주는 보상 타입
    public double sell_reward;          //수치(이걸 이용해서 Constants가 곱해짐)
	public int sell_cost_type;  //죽었을 때 팔 수 있는지 분기
	public double sell_cost;            // 죽었을 때 팔리는 값

    #endregion

    /// <summary>
    /// buy_cost, sell_reward and sell_cost are unboxed as double, so the plist must store them as
    /// reals. A whole number stored as an integer throws.
    /// </summary>
    public static TreasureData LoadFromPlist(PList plist)
    {
        var data = new TreasureData();
        data.name = (string)plist["name"];
        data.show_guide = (int)plist["show_guide"];
        data.passive = (int)plist["passive"];
        data.buy_cost_type = (int)plist["buy_cost_type"];
        data.buy_cost = (double)plist["buy_cost"];
        data.icon = (string)plist["icon"];
        // Read from the plist key "default", so renaming the field does not change the key.
        data.default_treasure = (int)plist["default"];
        data.sell_reward_type = (int)plist["sell_reward_type"];
        data.sell_reward = (double)plist["sell_reward"];
        data.sell_cost_type = (int)plist["sell_cost_type"];
        data.sell_cost = (double)plist["sell_cost"];

        return data;
    }
}
