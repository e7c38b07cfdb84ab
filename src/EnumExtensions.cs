using System;

/// <summary>
/// Steps a setting to its next value, as the cheat dialogs do: an enum to its next declared value,
/// wrapping from the last to the first, and a number to the one above it.
/// </summary>
public static class EnumExtensions
{
	public static T Next<T>(this T value) where T : struct, Enum
	{
		T[] values = (T[])Enum.GetValues(typeof(T));
		int index = Array.IndexOf(values, value);
		return values[(index + 1) % values.Length];
	}

	public static int Next(this int value)
	{
		return value + 1;
	}
}
