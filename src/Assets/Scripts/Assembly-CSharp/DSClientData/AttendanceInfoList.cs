/*
 * Serializable wrapper holding AttendanceInfo records in a list that starts empty.
 */
namespace DSClientData
{
	[System.Serializable]
	public class AttendanceInfoList
	{
		public System.Collections.Generic.List<AttendanceInfo> attendanceInfoList;

		public AttendanceInfoList()
		{
			this.attendanceInfoList = new System.Collections.Generic.List<AttendanceInfo>();
		}
	}
}
