/// <summary>
/// Holds one attendance reward row: a date number, a reward type and id, and a reward count. Each
/// value is copied from the row dictionary with an exact unbox: int for the first three and double
/// for the count.
/// </summary>
public class AttendanceRewardData
{
    public int date;
    public int reward_type;
    public int reward_id;
    public double reward_count;

    public AttendanceRewardData()
    {
    }

    public static AttendanceRewardData LoadFromPlist(PList plist)
    {
        AttendanceRewardData v_attendanceReward = new AttendanceRewardData();

        v_attendanceReward.date = (int)plist["date"];
        v_attendanceReward.reward_type = (int)plist["reward_type"];
        v_attendanceReward.reward_id = (int)plist["reward_id"];
        v_attendanceReward.reward_count = (double)plist["reward_count"];

        return v_attendanceReward;
    }
}
