/*
 * Serializable record holding a single last displaying time.
 */
namespace DSClientData
{
	[System.Serializable]
	public class PetWarTicketADCoolTime
	{
		public System.DateTime lastDisplayingTime;

		public PetWarTicketADCoolTime()
		{
		}
	}
}
