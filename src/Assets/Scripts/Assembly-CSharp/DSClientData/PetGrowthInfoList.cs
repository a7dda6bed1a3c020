/*
 * Serializable wrapper holding PetGrowthInfo records in a list that starts empty.
 */
namespace DSClientData
{
	[System.Serializable]
	public class PetGrowthInfoList
	{
		public System.Collections.Generic.List<PetGrowthInfo> petInfoList;

		public PetGrowthInfoList()
		{
			this.petInfoList = new System.Collections.Generic.List<PetGrowthInfo>();
		}
	}
}
