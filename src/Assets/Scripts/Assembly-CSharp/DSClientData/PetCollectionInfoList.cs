/*
 * Serializable wrapper holding PetCollectionInfo records in a list that starts empty at
 * construction.
 */
namespace DSClientData
{
	[System.Serializable]
	public class PetCollectionInfoList
	{
		public System.Collections.Generic.List<PetCollectionInfo> petCollectionInfoList;

		public PetCollectionInfoList()
		{
			this.petCollectionInfoList = new System.Collections.Generic.List<PetCollectionInfo>();
		}
	}
}
