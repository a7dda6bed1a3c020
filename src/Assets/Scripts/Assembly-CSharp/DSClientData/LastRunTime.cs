/*
 * Serializable wrapper around a single DateTime named time.
 */
namespace DSClientData
{
	[System.Serializable]
	public class LastRunTime
	{
		public System.DateTime time;

		public LastRunTime()
		{
		}
	}
}
