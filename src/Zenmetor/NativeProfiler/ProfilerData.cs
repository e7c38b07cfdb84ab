namespace Zenmetor.NativeProfiler;

/// <summary>
/// One reading of the native profiler: a value for each ValueName, indexed by it.
/// </summary>
public struct ProfilerData
{
	public float[] values;

	public float this[ValueName name]
	{
		get { return values == null ? 0f : values[(int)name]; }
	}
}
