/*
 * Serializable attendance record: an id, a received count and a last check time.
 */
namespace DSClientData
{
	[System.Serializable]
	public class AttendanceInfo
	{
		public int id;

		public int receivedCount;

		public System.DateTime lastCheckTime;

		public AttendanceInfo()
		{
		}
	}
}
