/*
 * Serializable pair of last reward gain times for pets and treasures.
 */
namespace DSClientData
{
	[System.Serializable]
	public class LastCollectionRewardGainedTime
	{
		public System.DateTime pet;

		public System.DateTime treasure;

		public LastCollectionRewardGainedTime()
		{
		}
	}
}
