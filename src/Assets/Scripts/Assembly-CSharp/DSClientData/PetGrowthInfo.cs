/*
 * Serializable pet growth record with instance and data ids, grade, awaken, pet and stat levels,
 * revive time and passives. The count starts at one and the passive list starts empty.
 */
namespace DSClientData
{
	[System.Serializable]
	public class PetGrowthInfo
	{
		public ulong instanceId;

		public int dataId;

		public int grade;

		public int awaken;

		public int petLevel;

		public int statLevel;

		public int count;

		public System.DateTime reviveTime;

		public System.Collections.Generic.List<PassiveSkillInfo> passiveInfos;

		public PetGrowthInfo()
		{
			this.passiveInfos = new System.Collections.Generic.List<PassiveSkillInfo>();
			this.count = 1;
		}
	}
}
