/*
 * Drives the opponent's avatar on this client from host RPCs and from aim points streamed by the
 * other side. OnPhotonSerializeView stores each received aim point with its send timestamp and
 * updates a smoothed delay. LateUpdate replays the aim that far in the past by interpolating
 * between stored points, and pauses briefly after each shot.
 */
using ExitGames.PUN;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP
{
    public class PhotonPlayerRemoteSync : Photon.MonoBehaviour, System.IDisposable, IPunObservable
    {
        private const double InterpolationTimeWeight = 0.7;
        private const double InterpolationTimeInvertWeight = 1 - InterpolationTimeWeight;
        private const float InterpolationBlockTime = 0.15f;

        private struct AimPointWithTime
        {
            public Vector3 aimPoint;
            public double time;
        }


        private float _sendRate;
        private IRemoteSyncPvPPlayer _remotePlayer;
        private double _interpolationTime;
        private float _interpolationBlockRemainingTime;
        private readonly List<AimPointWithTime> _aimPointHistory = new List<AimPointWithTime>();


        public void Init(IRemoteSyncPvPPlayer player)
        {
            _remotePlayer = player;
            // Gives the seconds between serialize updates: a rate of 10 gives 1000 / 10 = 100, and
            // 100 * 0.001 = 0.1.
            _sendRate = 1000 / PhotonNetwork.sendRateOnSerialize * 0.001f;
        }

        public void Dispose()
        {
            _remotePlayer = null;
            photonView.ObservedComponents.Remove(this);
            enabled = false;
        }

        void OnDestroy()
        {
            Dispose();
        }

        [PunRPC]
        private void HostFired(Vector3 position, Vector3 direction, bool isLastAmmo)
        {
            _remotePlayer.AimTo(position + direction);
            // Holds off interpolation for 0.15 s so the aim set for this shot is not overwritten
            // at once.
            _interpolationBlockRemainingTime = InterpolationBlockTime;

            if (isLastAmmo)
                _remotePlayer.FireAndReload();
            else
                _remotePlayer.Fire();
        }

        [PunRPC]
        private void HostHealthChanged(float health)
        {
            _remotePlayer.SetHealth(health);
        }

        [PunRPC]
        private void HostDied(bool isHeadshot)
        {
            _remotePlayer.Die();
        }

        private void LateUpdate()
        {
            if (_interpolationBlockRemainingTime > 0)
            {
                _interpolationBlockRemainingTime -= Time.deltaTime;

                if (_interpolationBlockRemainingTime < 0)
                    _interpolationBlockRemainingTime = 0;

                return;
            }

            // At least two points are needed to bracket the target time.
            if (_aimPointHistory.Count < 2)
                return;

            var targetTime = PhotonNetwork.time - _interpolationTime;

            var upperIndex = 0;
            for (; upperIndex < _aimPointHistory.Count; upperIndex++)
            {
                if (_aimPointHistory[upperIndex].time >= targetTime)
                    break;
            }

            // Skips when the target lies before the oldest point or after the newest. With times
            // 1.0, 1.1 and 1.2 and a target of 1.15, upperIndex is 2 and k is 0.5. Point 1.0 is
            // then removed, which keeps the bracketing pair.
            if (upperIndex > 0 && upperIndex < _aimPointHistory.Count)
            {
                var lowerPoint = _aimPointHistory[upperIndex - 1];
                var upperPoint = _aimPointHistory[upperIndex];
                var k = (float)((targetTime - lowerPoint.time) / (upperPoint.time - lowerPoint.time));

                _remotePlayer.AimTo(Vector3.Lerp(lowerPoint.aimPoint, upperPoint.aimPoint, k));

                if (upperIndex > 1)
                    _aimPointHistory.RemoveRange(0, upperIndex - 1);
            }

            return;
        }

        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (!stream.isWriting)
            {
                _aimPointHistory.Add(new AimPointWithTime { aimPoint = (Vector3)stream.ReceiveNext(), time = info.timestamp });
            }

            _interpolationTime = _interpolationTime * InterpolationTimeWeight + (PhotonNetwork.time - info.timestamp) * InterpolationTimeInvertWeight + _sendRate;
        }
    }
}
