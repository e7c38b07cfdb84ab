using System;

/// <summary>A number of seconds as a time span.</summary>
public static class TimeExtensions
{
	public static TimeSpan Seconds(this float seconds)
	{
		return TimeSpan.FromSeconds(seconds);
	}
}
