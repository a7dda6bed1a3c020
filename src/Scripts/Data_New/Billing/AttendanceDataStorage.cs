/*
 * Loads the attendance table into a dictionary of AttendanceData keyed by each plist key parsed as
 * an integer.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AttendanceDataStorage : LogicDataStorageBase
{
    private const string m_kPlistFileName = "attendance";

    private Dictionary<int, AttendanceData> m_attendanceDataDict = null;
    public Dictionary<int, AttendanceData> AttendanceDataDict { get { return m_attendanceDataDict; } }

    public AttendanceDataStorage(string path)
    {
        Load<AttendanceDataStorage>(path + m_kPlistFileName, true);
    }

    public override void Load(PList plist)
    {
        m_attendanceDataDict = new Dictionary<int, AttendanceData>();

        foreach (KeyValuePair<string, object> kv in plist)
        {
            AttendanceData v_attendance = AttendanceData.LoadFromPlist((PList)kv.Value);

            // int.Parse throws on a non-numeric key, and Add throws when two keys parse to the
            // same number.
            int key = int.Parse(kv.Key);
            m_attendanceDataDict.Add(key, v_attendance);
        }
    }
}
