/*
 * Serializable equipment record holding a data id and a level.
 */
namespace DSClientData
{
	[System.Serializable]
	public class EquipmentInfo
	{
		public int dataId;

		public int level;

		public EquipmentInfo()
		{
		}
	}
}
