/*
 * Serializable pet war pet: data id, grade, level, and lists of passive ids and passive levels.
 */
namespace DSClientData
{
	[System.Serializable]
	public class PetWarPetInfo
	{
		public int dataId;

		public int grade;

		public int level;

		public System.Collections.Generic.List<int> passiveIds;

		public System.Collections.Generic.List<int> passiveLevels;

		public PetWarPetInfo()
		{
		}
	}
}
