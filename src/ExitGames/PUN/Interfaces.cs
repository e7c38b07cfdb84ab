/*
 * Declares the enums and callback interfaces of the Photon networking layer: which server is
 * connected, how a room is joined, what rigidbody or transform data a view serializes, who
 * receives an RPC, how ownership moves, and lobby and matchmaking options. It also declares the
 * contracts that components implement to receive connection and room events, serialize observed
 * state, supply prefab instances and follow turns. Members without explicit values number from
 * zero in declaration order, so reordering them changes any value stored or sent as a number.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

namespace ExitGames.PUN
{
    public enum ServerConnection
    {
        MasterServer,
        GameServer,
        NameServer
    }

    /// <summary>
    /// Internal, so only code in the same assembly can name these four join kinds.
    /// </summary>
    internal enum JoinType
    {
        CreateRoom,
        JoinRoom,
        JoinRandomRoom,
        JoinOrCreateRoom
    }

    /// <summary>
    /// OnlyVelocity is 0, OnlyAngularVelocity 1 and All 2.
    /// </summary>
    public enum OnSerializeRigidBody
    {
        OnlyVelocity,
        OnlyAngularVelocity,
        All,
    }

    /// <summary>
    /// The seven targets number 0 to 6; the buffered and via-server variants are separate members
    /// rather than flags, so they cannot be combined with bitwise operators.
    /// </summary>
    public enum PhotonTargets
    {
        All,
        Others,
        MasterClient,
        AllBuffered,
        OthersBuffered,
        AllViaServer,
        AllBufferedViaServer
    }

    public enum ViewSynchronization
    {
        Off,
        ReliableDeltaCompressed,
        Unreliable,
        UnreliableOnChange
    }

    public enum OnSerializeTransform
    {
        OnlyPosition,
        OnlyRotation,
        OnlyScale,
        PositionAndRotation,
        All
    }

    public enum OwnershipOption
    {
        Fixed,
        Takeover,
        Request
    }

    /// <summary>
    /// Stored as a byte. Value 1 has no name, so casting 1 to this type gives an unnamed value, and
    /// Default is 0.
    /// </summary>
    public enum LobbyType : byte
    {
        Default,
        SqlLobby = 2,
        AsyncRandomLobby = 3
    }

    /// <summary>
    /// Stored as a byte, with FillRoom 0, SerialMatching 1 and RandomMatching 2.
    /// </summary>
    public enum MatchmakingMode : byte
    {
        FillRoom,
        SerialMatching,
        RandomMatching
    }

    public enum PhotonLogLevel
    {
        ErrorsOnly,
        Informational,
        Full
    }

    /// <summary>
    /// A bit set in which GameAndActor equals 3, both bits together. Because None is 0, a test such
    /// as (value &amp; Game) != 0 is needed; HasFlag(None) is true for every value.
    /// </summary>
    [Flags]
    public enum PropertyTypeFlag : byte
    {
        None = 0,
        Game = 1,
        Actor = 2,
        GameAndActor = (Game | Actor),
    }

    /// <summary>
    /// Others is set explicitly to 0, so a default or zeroed ReceiverGroup means Others, not All.
    /// </summary>
    public enum ReceiverGroup : byte
    {
        Others = 0,
        All,
        MasterClient,
    }

    /// <summary>
    /// Stored as a byte, from Default 0 to RejoinOnly 3.
    /// </summary>
    public enum JoinMode : byte
    {
        Default,
        CreateIfNotExists,
        JoinOrRejoin,
        RejoinOnly
    }

    /// <summary>
    /// A class implementing this interface must supply every callback, even the ones it leaves
    /// empty.
    /// </summary>
    public interface IPunCallbacks
    {
        void OnConnectedToPhoton();

        void OnLeftRoom();

        // when this client gets a new MasterClient, the PhotonPlayer is passed as parameter
        void OnMasterClientSwitched(PhotonPlayer newMasterClient);

        void OnPhotonCreateRoomFailed(object[] codeAndMsg); // codeAndMsg: { short errorCode, string message }
        void OnPhotonJoinRoomFailed(object[] codeAndMsg); // codeAndMsg: { short errorCode, string message }

        void OnCreatedRoom();

        void OnJoinedLobby();

        void OnLeftLobby();

        void OnFailedToConnectToPhoton(DisconnectCause cause);

        void OnConnectionFail(DisconnectCause cause);

        void OnDisconnectedFromPhoton();

        void OnPhotonInstantiate(PhotonMessageInfo info); // Called on all clients when another client Instantiated an object through PhotonNetwork

        void OnReceivedRoomListUpdate(); // Basically called whenever an update for a room (added, removed, changed) comes from the master server

        void OnJoinedRoom();

        void OnPhotonPlayerConnected(PhotonPlayer newPlayer);

        void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer);

        void OnPhotonRandomJoinFailed(object[] codeAndMsg); // codeAndMsg: { short errorCode, string message }

        void OnConnectedToMaster();

        void OnPhotonMaxCccuReached();

        void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged);

        void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps);

        void OnUpdatedFriendList();

        void OnCustomAuthenticationFailed(string debugMessage);

        void OnCustomAuthenticationResponse(Dictionary<string, object> data);

        void OnWebRpcResponse(OperationResponse response);

        void OnOwnershipRequest(object[] viewAndPlayer);

        void OnLobbyStatisticsUpdate();
    }

    /// <summary>
    /// The one method takes the stream and the message info together, so the implementer reads both
    /// from a single call.
    /// </summary>
    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    /// <summary>
    /// Destroy gets the GameObject and not the prefab id, so a pool that keys instances by prefab
    /// id has to recover that id from the object itself.
    /// </summary>
    public interface IPunPrefabPool
    {
        GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
        void Destroy(GameObject gameObject);
    }

    /// <summary>
    /// Every callback carries the turn number, and the move callbacks also carry the player and an
    /// untyped move object that the implementer must cast.
    /// </summary>
    public interface IPunTurnManagerCallbacks
    {
        void OnTurnBegins(int turn);

        void OnTurnCompleted(int turn);

        void OnPlayerMove(PhotonPlayer player, int turn, object move);

        void OnPlayerFinished(PhotonPlayer player, int turn, object move);

        void OnTurnTimeEnds(int turn);
    }
}
