/*
 * Native profiler measurement names numbered 0 to 26: CPU, GPU and driver timings, frame time,
 * draw call, triangle and vertex counts with batched variants, engine subsystem times, and heap
 * and collection statistics.
 */
namespace Zenmetor.NativeProfiler;

public enum ValueName
{
	NP_CPU_PLAYER,
	NP_CPU_OGLES_DRV,
	NP_GPU,
	NP_CPU_WAISTS_GPU,
	NP_MSAA_RESOLVED,
	NP_CPU_PRESENT,
	NP_FRAMETIME,
	NP_DRAW_CALL,
	NP_TRIS,
	NP_VERTS,
	NP_DRAW_CALL_BATCHED,
	NP_TRIS_BATCHED,
	NP_VERTS_BATCHED,
	NP_PHYSX,
	NP_ANIMATION,
	NP_CULLING,
	NP_SKINNING,
	NP_BATCHING,
	NP_RENDER,
	NP_FIXED_UPDATE_COUNT,
	NP_UPDATE,
	NP_FIXEDUPDATE,
	NP_COROUTINES,
	NP_ALLOCATED_HEAP,
	NP_USER_HEAP,
	NP_MAX_NAMBER_OF_COLLECTIONS,
	NP_COLLECTION_TOTAL_DURATION
}
