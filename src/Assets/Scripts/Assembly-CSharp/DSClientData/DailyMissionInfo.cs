/*
 * Serializable daily mission progress that keeps a BigInteger count, which accumulates within a
 * calendar day and restarts on a new day.
 */
using PelbeLor.Library;
using System;
using UnityEngine;

namespace DSClientData
{
	[Serializable]
	public class DailyMissionInfo
	{
		public int dailyMissionId;

		public BigInteger count;

		public DateTime lastCountingTime;

		public DateTime lastRewardReceivedTime;

		public DailyMissionInfo()
		{
		}

		public void AddCount(BigInteger count, DateTime countingTime)
		{
			// Both times are cut back to midnight and compared within two seconds. For example,
			// 10:00 and 23:00 on one day add together, while the next day differs by 86400 seconds
			// and replaces the count.
			if (Math.Abs((this.lastCountingTime.AddSeconds(-this.lastCountingTime.TimeOfDay.TotalSeconds) - countingTime.AddSeconds(-countingTime.TimeOfDay.TotalSeconds)).TotalSeconds) <= 2.0)
			{
				this.count += count;
			}
			else
			{
				this.count = count;
			}
			this.lastCountingTime = countingTime;
		}
	}
}
