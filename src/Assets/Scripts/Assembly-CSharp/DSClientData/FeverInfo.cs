/*
 * Serializable fever state holding only the time it expires.
 */
namespace DSClientData
{
	[System.Serializable]
	public class FeverInfo
	{
		public System.DateTime expiredTime;

		public FeverInfo()
		{
		}
	}
}
