/*
 * Payload types for events fed to the syncing state machine; fire and reload carry no data, so the
 * event type alone is the signal.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP
{
    public class SyncAimEvent
    {
        public Vector3 target;
    }

    public class SyncFireEvent
    {
    }

    public class SyncHealthEvent
    {
        public float hp;
    }

    public class SyncReloadEvent
    {
    }
}
