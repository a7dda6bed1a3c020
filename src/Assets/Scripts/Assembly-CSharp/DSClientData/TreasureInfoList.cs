/*
 * Serializable wrapper holding TreasureInfo records in a list that starts empty.
 */
namespace DSClientData
{
	[System.Serializable]
	public class TreasureInfoList
	{
		public System.Collections.Generic.List<TreasureInfo> treasureInfoList;

		public TreasureInfoList()
		{
			this.treasureInfoList = new System.Collections.Generic.List<TreasureInfo>();
		}
	}
}
