/*
 * Builds an attendance event record from a parsed property list, casting each field by key and
 * converting every nested reward entry through AttendanceRewardData.LoadFromPlist.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Convert = System.Convert;

[System.Serializable]
public class AttendanceData
{
    public string name;
    public string desc;
    public int type;
    public DateTime start_time;
    public DateTime end_time;
    public int mail_type;
    public List<AttendanceRewardData> attendance_reward;

    public AttendanceData()
    {
    }

    public static AttendanceData LoadFromPlist(PList plist)
    {
         AttendanceData retVal = new AttendanceData();

         retVal.name = (string) plist["name"];
         retVal.desc = (string) plist["desc"];
         retVal.type = (int) plist["type"];
         // Convert.ToDateTime parses using the current culture, so the date strings must match its
         // format or a FormatException is thrown.
         retVal.start_time = Convert.ToDateTime((string)plist["start_time"]);
         retVal.end_time = Convert.ToDateTime((string)plist["end_time"]);
         retVal.mail_type = (int) plist["mail_type"];

         retVal.attendance_reward = new List<AttendanceRewardData> ();
         // The reward value must be a List<object> of PList entries; a different type throws
         // InvalidCastException.
         foreach (var temp in (List<object>) plist["attendance_reward"])
         {
             var tableData = AttendanceRewardData.LoadFromPlist ((PList)temp);
             retVal.attendance_reward.Add (tableData);
         }
        return retVal;
    }
}
