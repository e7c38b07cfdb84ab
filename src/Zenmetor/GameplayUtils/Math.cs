namespace Zenmetor.GameplayUtils;

public static class Math
{
	/// <summary>
	/// The smallest power of two not below v: 3 gives 4, 4 gives 4; 0 gives 0.
	/// </summary>
	public static uint Round32ToNextPowerOfTwo(uint v)
	{
		v--;
		v |= v >> 1;
		v |= v >> 2;
		v |= v >> 4;
		v |= v >> 8;
		v |= v >> 16;
		return v + 1;
	}
}
