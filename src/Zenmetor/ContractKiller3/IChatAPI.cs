/*
 * Chat requests made through the Telbeto client: listing the joined rooms, joining and leaving a
 * room, and sending a message to a room, each answered through its response delegate within an
 * optional timeout.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    public interface IChatAPI
    {
        void GetJoinedRooms( zenmetor.Telbeto.GetJoinedRoomsMessage.OnResponse deleg, float? timeoutInSeconds );
        void JoinRoom( string roomName, zenmetor.Telbeto.JoinRoomMessage.OnResponse deleg, float? timeoutInSeconds );
        void LeaveRoom( string roomName, zenmetor.Telbeto.LeaveRoomMessage.OnResponse deleg, float? timeoutInSeconds );
        /// <summary>
        /// Takes a message delegate that UnsubscribeFromMessage later removes by passing the same
        /// delegate.
        /// </summary>
        void SubscribeToMessage( zenmetor.Telbeto.TelbetoClient.OnMessageDelegate deleg );
        void UnsubscribeFromMessage( zenmetor.Telbeto.TelbetoClient.OnMessageDelegate deleg );
        void SendRoomMessage( string room, string message, zenmetor.Telbeto.SendRoomMessageMessage.OnResponse deleg, float? timeoutInSeconds );
    }
}
