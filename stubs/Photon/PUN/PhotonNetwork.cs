// Stands in for Photon PUN (PhotonNetwork) in its offline mode: see README.md.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ExitGames.PUN;
using Photon;

/// <summary>
/// PUN without a server: connecting always succeeds at once, a room is made for the local player
/// alone, and nobody else ever joins. As over a network, each callback reaches the PunBehaviours
/// on a later frame, handed on by the PhotonHandler while the message queue runs.
/// </summary>
public static class PhotonNetwork
{
    private static readonly Stopwatch clock = Stopwatch.StartNew();
    private static readonly Queue<Action<Photon.PunBehaviour>> callbacks = new Queue<Action<Photon.PunBehaviour>>();
    private static PhotonHandler handler;
    private static int lastViewId;

    public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();

    public static readonly PhotonPlayer player = new PhotonPlayer(1);

    public static AuthenticationValues AuthValues { get; set; }

    public static bool isMessageQueueRunning = true;

    public static int sendRateOnSerialize = 10;

    public static TypedLobby lobby = TypedLobby.Default;

    public static bool connected { get; private set; }

    public static bool connecting
    {
        get { return false; }
    }

    public static Room room { get; private set; }

    /// <summary>Seconds on the (here local) server clock.</summary>
    public static double time
    {
        get { return clock.Elapsed.TotalSeconds; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return room == null ? new PhotonPlayer[0] : new[] { player }; }
    }

    public static PhotonPlayer masterClient
    {
        get { return room == null ? null : player; }
    }

    public static bool isMasterClient
    {
        get { return room != null; }
    }

    public static bool ConnectToBestCloudServer(string gameVersion)
    {
        return Connect();
    }

    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
    {
        return Connect();
    }

    public static bool Reconnect()
    {
        return Connect();
    }

    public static void Disconnect()
    {
        if (!connected)
            return;
        bool wasInRoom = room != null;
        room = null;
        connected = false;
        if (wasInRoom)
            Callback(b => b.OnLeftRoom());
        Callback(b => b.OnDisconnectedFromPhoton());
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!connected || room != null)
            return false;
        room = new Room(roomOptions);
        Callback(b => b.OnJoinedRoom());
        return true;
    }

    /// <summary>Rooms live only while the local player is in one, so there is none to join.</summary>
    public static bool JoinRoom(string roomName)
    {
        if (!connected || room != null)
            return false;
        Callback(b => b.OnPhotonJoinRoomFailed(new object[] { (short)32758, "Game does not exist" }));
        return true;
    }

    public static bool LeaveRoom()
    {
        if (room == null)
            return false;
        room = null;
        Callback(b => b.OnLeftRoom());
        return true;
    }

    /// <summary>A view id of the local player's own: its number times 1000, plus a count.</summary>
    public static int AllocateViewID()
    {
        lastViewId++;
        return player.ID * 1000 + lastViewId;
    }

    private static bool Connect()
    {
        if (connected)
            return false;
        connected = true;
        Callback(b => b.OnConnectedToMaster());
        return true;
    }

    internal static void Callback(Action<Photon.PunBehaviour> callback)
    {
        if (handler == null)
        {
            var gameObject = new UnityEngine.GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(gameObject);
            handler = gameObject.AddComponent<PhotonHandler>();
        }
        callbacks.Enqueue(callback);
    }

    internal static void DispatchCallbacks()
    {
        while (isMessageQueueRunning && callbacks.Count > 0)
        {
            Action<Photon.PunBehaviour> callback = callbacks.Dequeue();
            foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<Photon.PunBehaviour>())
                callback(behaviour);
        }
    }
}
