/*
 * Serializable wrapper holding CharacterInfo records in a list that starts empty.
 */
namespace DSClientData
{
	[System.Serializable]
	public class CharacterInfoList
	{
		public System.Collections.Generic.List<CharacterInfo> characterInfoList;

		public CharacterInfoList()
		{
			this.characterInfoList = new System.Collections.Generic.List<CharacterInfo>();
		}
	}
}
