/*
 * Serializable summon entry: a summon data id and its enableGachaTime.
 */
namespace DSClientData
{
	[System.Serializable]
	public class StoreSummonInfo
	{
		public int storeSummonDataId;

		public System.DateTime enableGachaTime;

		public StoreSummonInfo()
		{
		}
	}
}
