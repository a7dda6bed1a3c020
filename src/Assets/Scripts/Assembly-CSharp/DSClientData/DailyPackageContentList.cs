/*
 * Serializable wrapper holding DailyPackageContent records in a list that starts empty at
 * construction.
 */
namespace DSClientData
{
	[System.Serializable]
	public class DailyPackageContentList
	{
		public System.Collections.Generic.List<DailyPackageContent> dailyPacakgeContentList;

		public DailyPackageContentList()
		{
			this.dailyPacakgeContentList = new System.Collections.Generic.List<DailyPackageContent>();
		}
	}
}
