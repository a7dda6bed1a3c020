/*
 * Serializable ranking reward state: contents type, a received flag starting false, and the last
 * receive time.
 */
namespace DSClientData
{
	[System.Serializable]
	public class RankingRewardInfo
	{
		public int contentsType;

		public bool isReceived;

		public System.DateTime lastRewardReceivedTime;

		public RankingRewardInfo()
		{
			this.isReceived = false;
		}
	}
}
