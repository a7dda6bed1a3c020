/*
 * Serializable pet record with instance and data ids, grade, level, revive time and passives. The
 * count starts at one and the passives start empty.
 */
namespace DSClientData
{
	[System.Serializable]
	public class PetInfo
	{
		public ulong instanceId;

		public int dataId;

		public int grade;

		public int petLevel;

		public int count;

		public System.DateTime reviveTime;

		public System.Collections.Generic.List<PassiveSkillInfo> passiveInfos;

		public PetInfo()
		{
			this.passiveInfos = new System.Collections.Generic.List<PassiveSkillInfo>();
			this.count = 1;
		}
	}
}
