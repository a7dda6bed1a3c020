/*
 * Serializable treasure entry holding a data id and passive level.
 */
namespace DSClientData
{
	[System.Serializable]
	public class TreasureInfo
	{
		public int dataId;

		public int passiveLevel;

		public TreasureInfo()
		{
		}
	}
}
