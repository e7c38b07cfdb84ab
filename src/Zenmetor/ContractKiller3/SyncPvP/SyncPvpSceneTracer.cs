/*
 * Traces a shot as a raycast of unlimited length against the given layer mask. The shot counts
 * only when the first collider hit sits at or under a SyncPvpSceneTracerMarker. The result marks a
 * headshot when the hit collider's own transform is the marker's head, and null means no hit or no
 * marker.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP
{
    public class TraceHit
    {
        public bool isHeadshot;
    }

    public class SyncPvpSceneTracer : ISyncPvpSceneTracer
    {
        private readonly int _layerMask;

        public SyncPvpSceneTracer(int layerMask)
        {
            _layerMask = layerMask;
        }

        public TraceHit Trace(Vector3 position, Vector3 direction)
        {
            TraceHit result = null;
            RaycastHit hit;
            if (Physics.Raycast(position, direction, out hit, float.PositiveInfinity, _layerMask))
            {
                var marker = hit.collider.GetComponentInParent<SyncPvpSceneTracerMarker>();
                if (marker != null)
                {
                    result = new TraceHit {isHeadshot = hit.collider.transform == marker.head};
                }
            }
            return result;
        }

        private class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("Gameplay.SyncPvp.SyncPvpSceneTracer");
            }
        }
    }
}
