using System;

namespace PelbeLor.Library {
	public static class TimeUtility {
		/// <summary>
		/// Unix 시간이 허용하는 가장 작은 날짜시각
		/// </summary>
		public static DateTime unixTimestampMinTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Unix 시간이 허용하는 가장 큰 날짜시각 (C# DateTime 타입의 한계인 Gregorian calendar on 31 December 9999 보다 훨씬 전에 UNIX32Time은 한계에 도달함)
		/// </summary>
		public static DateTime unixTimestampMaxTime = new DateTime(2038, 1, 19, 3, 14, 0, DateTimeKind.Utc);

		/// <summary>
		/// Truncates toward zero and ignores Kind, so a local time is read as UTC. Example: 90
		/// seconds after the epoch gives 90.
		/// </summary>
		public static long GetUnixTimestamp(DateTime date) {
			DateTime timeOrigin = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			long diff = date.Ticks - timeOrigin.Ticks;
			long timestamp = diff / TimeSpan.TicksPerSecond;
			return timestamp;
		}

		public static DateTime GetTimeFromTimestamp(long timestamp) {
			DateTime timeOrigin = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			return timeOrigin.AddSeconds (timestamp);
		}

		/// <summary>
		/// resetDay is a DayOfWeek number (Sunday = 0), and timeOffset is the hours added to reach
		/// local time. The result uses the same time base as referenceTime.
		/// </summary>
		public static DateTime CalculateLastWeeklyResetTime(DateTime referenceTime, int resetDay, int resetHour, int timeOffset) {
			// 천천히 계산해보자.
			// 먼저 이번 주의 리셋을 원한다
			DateTime resetTime = CalculateLastHourResetTime(referenceTime, resetHour, timeOffset);
			// 이번 주 리셋 시간을 계산하려면 일단 리셋 요일에 맞춰지도록 일자를 조정해야 함
			resetTime = resetTime.AddHours(timeOffset);
			// Moves to resetDay within the Sunday-started week, which can be up to 6 days forward.
			// The loop below then steps back a week at a time until the result is not after the
			// reference. Example: a Wednesday with resetDay 1 goes back 2 days.
			resetTime = resetTime.AddDays(resetDay - (int)resetTime.DayOfWeek);
			// 만약 이 시간이 기준 시간보다 뒤선다면
			DateTime refTimeWithOffset = referenceTime.AddHours(timeOffset);
			while (resetTime > refTimeWithOffset) {
				// 하나하나 계산해서 작아질 때까지 일주일씩 빼준다.
				resetTime = resetTime.AddDays(-7);
			}
			resetTime = resetTime.AddHours(-timeOffset);
			return resetTime;
		}

		/// <summary>
		/// Example: reference 02:00, offset 9, resetHour 5. Local time is 11:00, the reset is 05:00
		/// that local day, and the result is 20:00 on the previous day. The result's Kind is
		/// Unspecified.
		/// </summary>
		public static DateTime CalculateLastHourResetTime(DateTime referenceTime, int resetHour, int timeOffset) {
			// 현재 날짜를 유지한 채로 시각을 리셋 시간으로 바꿔버린 뒤
			DateTime adjustedReferenceTime = referenceTime.AddHours(timeOffset);
			DateTime resetTime = new DateTime(adjustedReferenceTime.Year, adjustedReferenceTime.Month, adjustedReferenceTime.Day, resetHour, 0, 0, DateTimeKind.Unspecified);
			// 만일 이 시간이 기준 시간보다 크다면 하루를 뺀다
			if (resetTime > adjustedReferenceTime) {
				resetTime = resetTime.AddDays(-1);
			}
			resetTime = resetTime.AddHours(-timeOffset);
			return resetTime;
		}

		/// <summary>
		/// A positive resetDay is a day of the month and must exist in the reference month. A
		/// negative one counts from the month end: -1 is the last day, -2 the day before.
		/// </summary>
		public static DateTime CalculateLastMonthDayResetTime(DateTime referenceTime, int resetDay, int resetHourInDay = 0) {
			DateTime resultTime;
			if (resetDay > 0) { // +
				resultTime = new DateTime(referenceTime.Year, referenceTime.Month, resetDay, resetHourInDay, 0, 0, DateTimeKind.Utc);
			} else { // -
				int beforeDay = -resetDay - 1;
				resultTime = new DateTime(referenceTime.Year, referenceTime.Month, DateTime.DaysInMonth(referenceTime.Year, referenceTime.Month) - beforeDay, resetHourInDay, 0, 0, DateTimeKind.Utc);
				if (resultTime > referenceTime) {
					DateTime prevMonth = referenceTime.AddMonths(-1);
					resultTime = new DateTime(prevMonth.Year, prevMonth.Month, DateTime.DaysInMonth(prevMonth.Year, prevMonth.Month) - beforeDay, resetHourInDay, 0, 0, DateTimeKind.Utc);
				}
			}

			// 만일 이 시간이 기준 시간보다 뒤라면 저번달로 되돌려야 한다.
			if (resultTime > referenceTime) {
				// AddMonths clamps to the shorter month, so day 31 can land on day 30.
				resultTime = resultTime.AddMonths(-1);
			}
			return resultTime;
		}

		/// <summary>
		/// Expects yyyyMMddHHmm. Seconds are zero and Kind is Unspecified.
		/// </summary>
		public static DateTime GetDateTimeByDCTimeString(string dateTimeString) {
			int year = int.Parse(dateTimeString.Substring(0, 4));
			int month = int.Parse(dateTimeString.Substring(4, 2));
			int day = int.Parse(dateTimeString.Substring(6, 2));
			int hour = int.Parse(dateTimeString.Substring(8, 2));
			int minute = int.Parse(dateTimeString.Substring(10, 2));
			return new DateTime (year, month, day, hour, minute, 0);
		}

		/// <summary>
		/// Expects HHmmss. Example: "013005" is 1 h 30 min 5 s.
		/// </summary>
		public static TimeSpan GetTimeSpanByDCTimeString(string dateTimeString) {
			int hour = int.Parse (dateTimeString.Substring (0, 2));
			int minute = int.Parse (dateTimeString.Substring (2, 2));
			int second = int.Parse (dateTimeString.Substring (4, 2));
			return new TimeSpan (hour, minute, second);
		}

		/// <summary>
		/// 마지막으로 체크한 시간을 기준으로 리셋주기(timestamp)가 몇 번 경과했는지 계산합니다.
		/// </summary>
		/// <returns>경과한 횟수</returns>
		/// <param name="lastCheck">체크한 시간</param>
		/// <param name="resetTimestamp">경과 주기</param>
		public static int CalculateRefreshTimes(DateTime lastCheck, long resetTimestamp) {
			// 지난 체크를 기준으로 시간이 몇번이나 경과했는지 체크
			long elapsedSecs = TimeUtility.GetUnixTimestamp (DateTime.UtcNow) - TimeUtility.GetUnixTimestamp(lastCheck);
			// Integer division drops the remainder: 250 s with a 100 s period gives 2. A zero
			// period throws.
			return (int)(elapsedSecs / resetTimestamp);
		}
	}
}
