/*
 * Serializable wrapper holding RewardPassiveInfo records in a list that starts empty at
 * construction.
 */
namespace DSClientData
{
	[System.Serializable]
	public class RewardPassiveInfoList
	{
		public System.Collections.Generic.List<RewardPassiveInfo> rewardPassiveInfoList;

		public RewardPassiveInfoList()
		{
			this.rewardPassiveInfoList = new System.Collections.Generic.List<RewardPassiveInfo>();
		}
	}
}
