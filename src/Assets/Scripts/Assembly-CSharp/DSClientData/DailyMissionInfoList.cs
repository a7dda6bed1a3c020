/*
 * Serializable wrapper holding DailyMissionInfo records in a list that starts empty at
 * construction.
 */
namespace DSClientData
{
	[System.Serializable]
	public class DailyMissionInfoList
	{
		public System.Collections.Generic.List<DailyMissionInfo> dailyMissionInfoList;

		public DailyMissionInfoList()
		{
			this.dailyMissionInfoList = new System.Collections.Generic.List<DailyMissionInfo>();
		}
	}
}
