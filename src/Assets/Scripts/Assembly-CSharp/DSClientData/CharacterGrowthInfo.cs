/*
 * Serializable character growth record: data id, character, weapon and armor levels, and passive
 * skills starting empty.
 */
namespace DSClientData
{
	[System.Serializable]
	public class CharacterGrowthInfo
	{
		public int dataId;

		public int level;

		public int weaponLevel;

		public int armorLevel;

		public System.Collections.Generic.List<PassiveSkillInfo> passiveInfos;

		public CharacterGrowthInfo()
		{
			this.passiveInfos = new System.Collections.Generic.List<PassiveSkillInfo>();
		}
	}
}
