/*
 * Declares an empty subclass of GameplayTestController for sync PvP tests; everything it does is
 * inherited.
 */
using System.Diagnostics;
using Zenmetor.ContractKiller3;
using LitJson;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = System.Random;

namespace Zenmetor.ContractKiller3.SyncPvP
{
    public class GameplaySyncPvPTestController : GameplayTestController
    {
    }
}
