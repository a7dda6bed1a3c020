/*
 * Serializable daily package record: reset and last receive times, reward id, cost type, amount,
 * received and total counts, and mail id.
 */
namespace DSClientData
{
	[System.Serializable]
	public class DailyPackageContent
	{
		public System.DateTime resetTimeOfPurchaseDay;

		public System.DateTime lastReceivedTime;

		public int rewardId;

		public int costType;

		public int amount;

		public int receivedCount;

		public int totalReceiveCount;

		public int mailId;

		public DailyPackageContent()
		{
		}
	}
}
