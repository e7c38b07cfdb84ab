/*
 * Joins a room with Photon, sets up a host player whose scene tracer always reports a headshot,
 * and fires one shot at it. It checks that health reaches 0 and that the death callback gets the
 * headshot flag.
 */
using ExitGames.PUN;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3.SyncPvP;

namespace Tests.Outside
{
    public class SyncPvpOfflineRoomTests
    {
        class HeadTracer : ISyncPvpSceneTracer
        {
            public TraceHit Trace(Vector3 position, Vector3 direction)
            {
                return new TraceHit { isHeadshot = true };
            }
        }

        // The host of a sync PvP duel, alone in Photon's offline room: a headshot that takes the
        // last health reaches the death handler through the HostDied RPC.
        [Fact]
        public void LethalHeadshotOnTheHostReachesTheDeathHandlerByRpc()
        {
            Assert.True(PhotonNetwork.ConnectToRegion(CloudRegionCode.eu, "test"));
            Assert.True(PhotonNetwork.JoinOrCreateRoom("duel", new RoomOptions { MaxPlayers = 2 }, PhotonNetwork.lobby));
            // Disconnect sits in finally so it runs even when an assertion fails, and the next
            // test starts unconnected.
            try
            {
                var syncObject = new GameObject("ProtagonistSync1001");
                // PUN sends RPCs through a PhotonView, and this view gets a fresh id for the room.
                syncObject.AddComponent<PhotonView>().viewID = PhotonNetwork.AllocateViewID();
                var hostSync = syncObject.AddComponent<PhotonPlayerHostSync>();
                var weapon = new SyncPvpPlayerWeapon(5, 30f, 2f, 0.5f);
                var host = new HostSyncPvPPlayer(50f, weapon, new HeadTracer());
                // The flag stays null until the callback runs, so the later Assert.True fails if
                // the callback never ran as well as if it reported false.
                bool? diedByHeadshot = null;
                hostSync.Init(host, isHeadshot => diedByHeadshot = isHeadshot);

                host.ProcessShot(Vector3.zero, Vector3.forward, weapon);

                Assert.Equal(0f, host.health);
                Assert.True(diedByHeadshot);
            }
            finally
            {
                PhotonNetwork.Disconnect();
            }
        }
    }
}
