/*
 * Fired callback with the shot origin, its direction, and whether that shot used the last ammo.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP;

public delegate void SyncPvpPlayerFiredAction(Vector3 position, Vector3 direction, bool isLastAmmo);
