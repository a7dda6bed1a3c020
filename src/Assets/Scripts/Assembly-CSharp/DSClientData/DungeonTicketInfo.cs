/*
 * Serializable dungeon ticket state: a current count and the next charge time.
 */
namespace DSClientData
{
	[System.Serializable]
	public class DungeonTicketInfo
	{
		public int current;

		public System.DateTime nextChargeTime;

		public DungeonTicketInfo()
		{
		}
	}
}
