/*
 * Profiler with a realtime clock and two snapshots, one for the last second and one since the last
 * reset; each can be returned by value or refreshed into an existing ProfilerData by ref.
 */
namespace Zenmetor.NativeProfiler;

public interface INativeProfiler
{
	float realtimeSinceStartup { get; }

	ProfilerData GetProfilerDataLastSecond();

	void UpdateProfilerDataLastSecond(ref ProfilerData pd);

	ProfilerData GetProfilerDataSinceLastReset();

	void UpdateProfilerDataSinceLastReset(ref ProfilerData pd);

	void ResetValues();
}
