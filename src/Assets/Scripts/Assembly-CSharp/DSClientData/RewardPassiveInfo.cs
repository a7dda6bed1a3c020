/*
 * Serializable reward passive: id, level, target type, an expiry time and a useExpiredTime flag.
 */
namespace DSClientData
{
	[System.Serializable]
	public class RewardPassiveInfo
	{
		public int passiveId;

		public int passiveLevel;

		public System.DateTime expiredTime;

		public bool useExpiredTime;

		public int passiveTargetType;

		public RewardPassiveInfo()
		{
		}
	}
}
