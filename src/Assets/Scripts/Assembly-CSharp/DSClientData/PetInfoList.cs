/*
 * Serializable wrapper holding PetInfo records in an initially empty list.
 */
namespace DSClientData
{
	[System.Serializable]
	public class PetInfoList
	{
		public System.Collections.Generic.List<PetInfo> petInfoList;

		public PetInfoList()
		{
			this.petInfoList = new System.Collections.Generic.List<PetInfo>();
		}
	}
}
