/*
 * Serializable passive skill entry: a skill id and its level.
 */
namespace DSClientData
{
	[System.Serializable]
	public class PassiveSkillInfo
	{
		public int id;

		public int level;

		public PassiveSkillInfo()
		{
		}
	}
}
