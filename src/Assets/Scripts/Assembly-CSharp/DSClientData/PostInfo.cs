/*
 * Serializable mail entry with title and message keys, an expiry time and a reward. Both key-usage
 * flags start true.
 */
namespace DSClientData
{
	[System.Serializable]
	public class PostInfo
	{
		public string titleKey;

		public string messageKey;

		public System.DateTime expiredTime;

		public PostRewardInfo rewardInfo;

		public bool titleUseStringKey = true;

		public bool messageUseStringKey = true;

		public PostInfo()
		{
			this.titleUseStringKey = true;
			this.messageUseStringKey = true;
		}
	}
}
