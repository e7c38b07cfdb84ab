/*
 * Defines the failures of the sync PvP flow. Callers can catch SyncPvPException for all of them,
 * or PhotonSyncPvPException for the Photon-side ones. Each subclass names one stage that failed.
 */
using ExitGames.PUN;
using System;

namespace Zenmetor.ContractKiller3.SyncPvP
{
    public class SyncPvPException : Exception
    {
        public SyncPvPException() { }
        public SyncPvPException(string message) : base(message) { }
    }

    public class PhotonSyncPvPException : SyncPvPException
    {
        public PhotonSyncPvPException() { }
        public PhotonSyncPvPException(string message) : base(message) { }
    }

    public class CantConnectPhotonSyncPvPException : PhotonSyncPvPException
    {
        /// <summary>
        /// Carries no message, so the type alone identifies the failure, as with the other
        /// parameterless subclasses.
        /// </summary>
        public CantConnectPhotonSyncPvPException() { }
    }

    public class FailedToConnectPhotonSyncPvPException : PhotonSyncPvPException
    {
        /// <summary>
        /// The message is the name of the DisconnectCause value, as ToString gives it.
        /// </summary>
        public FailedToConnectPhotonSyncPvPException(DisconnectCause cause) : base(cause.ToString()) { }
    }

    public class DisconnectedPhotonSyncPvPException : PhotonSyncPvPException
    {
        public DisconnectedPhotonSyncPvPException() { }
    }

    public class AnotherPlayerDisconnectedPhotonSyncPvPException : PhotonSyncPvPException
    {
        public AnotherPlayerDisconnectedPhotonSyncPvPException() { }
    }

    public class CantJoinRoomPhotonSyncPvPException : PhotonSyncPvPException
    {
        public CantJoinRoomPhotonSyncPvPException() { }
    }

    public class CantWaitForOpponentPhotonSyncPvPException : PhotonSyncPvPException
    {
        public CantWaitForOpponentPhotonSyncPvPException() { }
    }

    public class CantSyncInitDataPhotonSyncPvPException : PhotonSyncPvPException
    {
        public CantSyncInitDataPhotonSyncPvPException() { }
    }

    public class CantSyncSpawnGroupPhotonSyncPvPException : PhotonSyncPvPException
    {
        public CantSyncSpawnGroupPhotonSyncPvPException() { }
    }

    /// <summary>
    /// Unlike CantJoinRoomPhotonSyncPvPException, this type requires message text.
    /// </summary>
    public class JoinRoomFailedPhotonSyncPvPException : PhotonSyncPvPException
    {
        public JoinRoomFailedPhotonSyncPvPException(string message) : base(message) { }
    }
}
