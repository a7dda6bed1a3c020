/*
 * Serializable mail reward: a cost type, a double amount and an id.
 */
namespace DSClientData
{
	[System.Serializable]
	public class PostRewardInfo
	{
		public int costType;

		public double amount;

		public int id;

		public PostRewardInfo()
		{
		}
	}
}
