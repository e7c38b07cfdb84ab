using System;

/// <summary>
/// A set of the bits of a [Flags] enum, read and changed one flag (or several OR'ed) at a time.
/// </summary>
public class FlagsWrapper<T> where T : struct, Enum
{
	private long _value;

	public bool Has(T flags)
	{
		long bits = Convert.ToInt64(flags);
		return (_value & bits) == bits;
	}

	public void Set(T flags)
	{
		_value |= Convert.ToInt64(flags);
	}

	public void Set(T flags, bool on)
	{
		if (on)
		{
			Set(flags);
		}
		else
		{
			Reset(flags);
		}
	}

	public void Reset(T flags)
	{
		_value &= ~Convert.ToInt64(flags);
	}
}
