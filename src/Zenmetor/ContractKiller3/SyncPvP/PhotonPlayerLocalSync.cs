/*
 * Sends this client's shots and aim point and applies the health values the host broadcasts. Init
 * subscribes to the player's fire event. Dispose unsubscribes, stops this component from being
 * serialized and destroys its GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using ExitGames.PUN;
using ExitGames.Client.Photon;

namespace Zenmetor.ContractKiller3.SyncPvP
{
    public class PhotonPlayerLocalSync : Photon.MonoBehaviour, System.IDisposable, IPunObservable
    {
        #region Local
        private ILocalSyncPvPPlayer _localPlayer;

        public void Init(ILocalSyncPvPPlayer player)
        {
            _localPlayer = player;
            _localPlayer.fired += OnLocalPlayerFired;
        }

        public void Dispose()
        {
            if (_localPlayer != null)
            {
                _localPlayer.fired -= OnLocalPlayerFired;
                _localPlayer = null;
            }

            photonView.ObservedComponents.Remove(this);

            enabled = false;

            Destroy(gameObject);
        }

        void OnDestroy()
        {
            Dispose();
        }

        private void OnLocalPlayerFired(Vector3 position)
        {
            // Sent via the server to all clients, where a LocalFired handler on the host side
            // passes the shot to the host player.
            this.photonView.RPC("LocalFired", PhotonTargets.AllViaServer, position, _localPlayer.aimPoint);
        }
        #endregion


        [PunRPC]
        private void HostHealthChanged(float health)
        {
            _localPlayer.SetHealth(health);
        }

        #region IPunObservable
        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (stream.isWriting)
            {
                // Writes exactly one Vector3 per update, matching the single ReceiveNext on the
                // remote side.
                stream.SendNext(_localPlayer.aimPoint);
            }
        }
        #endregion
    }
}
