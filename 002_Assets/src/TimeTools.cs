/*
 * Converts between Unix seconds and DateTime and turns time gaps into short Japanese phrases,
 * measured against a clock shifted by a stored offset. Prepare records how far the device clock is
 * from a given server time, and NowServerTime subtracts that offset; until Prepare runs, the
 * offset is zero. UnixTime and both phrase methods read NowServerTime.
 */
using UnityEngine;
using System;

public class TimeTools
{
	public static readonly DateTime UNIX_EPOCH = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static readonly string DATE_FORMAT = "yyyy/MM/dd";
	public static readonly string TIME_FORMAT = "HH:mm";
	public static readonly string DATETIME_FORMAT = string.Format("{0} {1}", DATE_FORMAT, TIME_FORMAT);

	private static System.TimeSpan differenceFromServer = new System.TimeSpan(0);

	public static DateTime NowServerTime {
		get {
			return System.DateTime.Now - differenceFromServer;
		}
	}

	public static void Prepare (System.DateTime serverTime)
	{
		// Offset is local now minus server time: if the device reads 10:05 and the server 10:00,
		// the offset is 5 minutes and NowServerTime then returns about 10:00.
		differenceFromServer = System.DateTime.Now - serverTime;
	}

	public static long UnixTime ()
	{
		double diff = (NowServerTime.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;
		// The cast truncates, so 1.9 seconds becomes 1.
		return (long)diff;
	}

	public static System.DateTime Default {
		get {
			return TimeAt(0);
		}
	}

	public static System.DateTime TimeAt (int time) {
		// Seconds arrive as an int, so only times within int range can be made; the result is in
		// local time.
		return UNIX_EPOCH.AddSeconds (time).ToLocalTime ();
	}

	public static long ToUnixTime(System.DateTime dateTime) {
		double diff = (dateTime.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;
		return (long)diff;
	}
	
	public static string TimeAgoInWords (DateTime time) {
		DateTime now = NowServerTime;
		TimeSpan ts = now - time;
		double deltaMinutes = ts.TotalMinutes;
		double deltaSeconds = ts.TotalSeconds;
		
		// Up to 60 seconds falls here; future times give a negative gap and hit the first branch.
		if (deltaMinutes <= 1) {
			if (deltaSeconds < 5) {
				return string.Format ("5秒以内");
			}
			else if (deltaSeconds < 10) {
				return string.Format ("10秒以内");
			}
			else if (deltaSeconds < 20) {
				return string.Format ("20秒以内");
			}
			else if (deltaSeconds < 40) {
				return string.Format ("30秒前後");
			}
			else if (deltaSeconds < 59) {
				return string.Format ("約1分前");
			} else {
				return string.Format ("1分前");
			}
		}
		else if (deltaMinutes < 45) {
			return string.Format ("{0}分前", Mathf.Round((float)deltaMinutes));
		}
		else if (deltaMinutes < 90) {
			return string.Format ("約1時間前");
		}
		else if (deltaMinutes < 1440) {
			// For example, 200 minutes gives 3.33 hours, which rounds to 3.
			return string.Format ("約{0}時間前", Mathf.Round((float)(deltaMinutes / 60.0)));
		}
		else if (deltaMinutes < 2520) {
			return string.Format ("1日前");
		}
		else if (deltaMinutes < 43200) {
			return string.Format ("{0}日前", Mathf.Round((float)(deltaMinutes / 1440.0)));
		}
		else if (deltaMinutes < 46080) {
			return string.Format ("約1ヶ月");
		}
		else {
			return string.Format ("1ヶ月以上");
		}
	}
	
	public static string TimeReserveInWords (DateTime time) {
		DateTime now = NowServerTime;
		TimeSpan ts = time - now;
		int deltaMinutes = Mathf.FloorToInt((float)ts.TotalMinutes);
		int deltaSeconds = Mathf.FloorToInt((float)ts.TotalSeconds);
		
		// Past times and gaps of 10 seconds or less get the same word.
		if (deltaSeconds <= 10) {
			return string.Format ("すこし");
		}
		else if (deltaMinutes < 1) {
			// Integer division keeps the tens digit and the format adds a literal zero: 37 seconds
			// gives 3, shown as 30 seconds.
			return string.Format ("約{0}0秒", deltaSeconds / 10);
		}
		else {
			return string.Format ("約{0}分", deltaMinutes);
		}
	}
}
