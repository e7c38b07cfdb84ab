/*
 * Traces from a position along a direction and returns the TraceHit.
 */
using Zenmetor.ContractKiller3.AI;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP;

public interface ISyncPvpSceneTracer
{
	TraceHit Trace(Vector3 position, Vector3 direction);
}
