/*
 * Converts between DateTime and whole seconds since 1970-01-01 UTC. Inputs are converted to UTC
 * first, fractional seconds are truncated, and results come back in local time.
 */
using System;

public class UnixTime
{
	public static readonly DateTime UnixEpoch
		= new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static long Now
	{
		get { return ToUnixTime(DateTime.Now); }
	}

	public static long ToUnixTime(DateTime dateTime)
	{
		// An Unspecified-kind value is treated as local time here.
		dateTime = dateTime.ToUniversalTime();
		return (long)dateTime.Subtract(UnixEpoch).TotalSeconds;
	}

	public static DateTime ToDateTime(long unixTime)
	{
		var time = UnixEpoch.AddSeconds(unixTime);
		return time.ToLocalTime();
	}
}
