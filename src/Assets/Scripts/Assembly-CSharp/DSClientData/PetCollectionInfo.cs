/*
 * Serializable pet collection entry holding only a data id.
 */
namespace DSClientData
{
	[System.Serializable]
	public class PetCollectionInfo
	{
		public int dataId;

		public PetCollectionInfo()
		{
		}
	}
}
