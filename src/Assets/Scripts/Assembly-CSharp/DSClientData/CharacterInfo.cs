/*
 * Serializable character record: a data id and its passive skills, starting as an empty list.
 */
namespace DSClientData
{
	[System.Serializable]
	public class CharacterInfo
	{
		public int dataId;

		public System.Collections.Generic.List<PassiveSkillInfo> passiveInfos;

		public CharacterInfo()
		{
			this.passiveInfos = new System.Collections.Generic.List<PassiveSkillInfo>();
		}
	}
}
