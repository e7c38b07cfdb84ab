/*
 * Marks a hittable body for SyncPvpSceneTracer; head names the transform whose collider counts as
 * a headshot.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP
{
    public class SyncPvpSceneTracerMarker : MonoBehaviour
    {
        public Transform head;
    }
}
