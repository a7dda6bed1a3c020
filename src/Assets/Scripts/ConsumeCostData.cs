/// <summary>
/// 재화 변동 기록 (서버 로그용)
/// </summary>
public struct ConsumeCostData
{
    public CostType type;
    public double cost;
    public string description;
    public string option;
}
