/*
 * On the master client, turns the host player's fire, health and death events into RPCs for the
 * other sync components, and applies shots arriving through LocalFired to the host with a time
 * counted from Init. Init must run first, because it subscribes the handlers and stores the start
 * time and the death callback. Dispose, which OnDestroy also calls, unsubscribes the handlers and
 * disables the component.
 */
using ExitGames.PUN;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP
{
    public class PhotonPlayerHostSync : Photon.MonoBehaviour, System.IDisposable
    {
        /// <summary>
        /// TimeFromInit treats this as the point at which network time wraps back to zero.
        /// </summary>
        private const double maxTime = 4294967.295;

        private IHostSyncPvPPlayer _host;
        private double _initTime;
        private System.Action<bool> _deathHandler;

        public void Init(IHostSyncPvPPlayer host, System.Action<bool> deathHandler)
        {
            _host = host;
            _host.fired += OnHostFired;
            // An opponent's shot is handled like a health change, so it also triggers a health
            // broadcast.
            _host.opponentFired += OnHostHealthChanged;
            _host.healthChanged += OnHostHealthChanged;
            _host.died += OnHostDied;

            _initTime = PhotonNetwork.time;
            _deathHandler = deathHandler;
        }

        public void Dispose()
        {
            if (_host != null)
            {
                _host.fired -= OnHostFired;
                _host.opponentFired -= OnHostHealthChanged;
                _host.healthChanged -= OnHostHealthChanged;
                _host.died -= OnHostDied;
                _host = null;
            }

            enabled = false;
        }

        void OnDestroy()
        {
            Dispose();
        }

        //Player side
        private void OnHostFired(Vector3 position, Vector3 direction, bool isLastAmmo)
        {
            if (!PhotonNetwork.isMasterClient)
                return;

            // When the master owns this view, the shot goes to every other client; otherwise it is
            // delivered to the local client only.
            if (this.photonView.owner == PhotonNetwork.masterClient)
                this.photonView.RPC("HostFired", PhotonTargets.Others, position, direction, isLastAmmo);
            else
                this.photonView.RPC("HostFired", PhotonNetwork.player, position, direction, isLastAmmo);
        }

        private void OnHostHealthChanged()
        {
            if (!PhotonNetwork.isMasterClient)
                return;

            this.photonView.RPC("HostHealthChanged", PhotonTargets.All, _host.health);
        }

        private void OnHostDied(bool isHeadshot)
        {
            if (!PhotonNetwork.isMasterClient)
                return;

            this.photonView.RPC("HostDied", PhotonTargets.AllViaServer, isHeadshot);
        }

        //Host side
        [PunRPC]
        private void LocalFired(Vector3 position, Vector3 aimPoint, PhotonMessageInfo info)
        {
            _host.Fire(position, aimPoint, TimeFromInit(info.timestamp));
        }

        [PunRPC]
        private void HostDied(bool isHeadshot)
        {
            _deathHandler(isHeadshot);
        }

        private double TimeFromInit(double time)
        {
            // If time has wrapped since Init, the span left before the wrap is added: with
            // _initTime 4294960.0 and time 5.0, the result is 7.295 + 5.0 = 12.295.
            if (time < _initTime)
                return maxTime - _initTime + time;

            return time - _initTime;
        }
    }
}
