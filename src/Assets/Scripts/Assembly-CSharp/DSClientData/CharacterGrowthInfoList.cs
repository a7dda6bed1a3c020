/*
 * Serializable wrapper holding CharacterGrowthInfo records in a list that starts empty at
 * construction.
 */
namespace DSClientData
{
	[System.Serializable]
	public class CharacterGrowthInfoList
	{
		public System.Collections.Generic.List<CharacterGrowthInfo> characterGrowthInfoList;

		public CharacterGrowthInfoList()
		{
			this.characterGrowthInfoList = new System.Collections.Generic.List<CharacterGrowthInfo>();
		}
	}
}
