/*
 * Serializable wrapper holding RankingRewardInfo records in stageRankingRewardInfoList, which
 * starts empty.
 */
namespace DSClientData
{
	[System.Serializable]
	public class RankingRewardInfoList
	{
		public System.Collections.Generic.List<RankingRewardInfo> stageRankingRewardInfoList;

		public RankingRewardInfoList()
		{
			this.stageRankingRewardInfoList = new System.Collections.Generic.List<RankingRewardInfo>();
		}
	}
}
