/*
 * Simulates the chat service without a network. Each request builds a message of the matching
 * nested subclass, marks it finished and hands it to the caller's delegate after SIMULATED_DELAY
 * seconds through DelayedCall. Joined rooms live in a local list that JoinRoom and LeaveRoom
 * change only when their delayed callback runs. Sending a room message also echoes it back later
 * as an incoming notification to every subscriber of the private event. The nested classes add
 * setters for the inherited _state, and for sends the failure response, of the base message types.
 */
using System;
using System.Collections.Generic;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3
{
    public class ChatAPIOffline : IChatAPI
    {
        #region IMGOAPI
        public void GetJoinedRooms(GetJoinedRoomsMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            GetJoinedRoomsMessageOffline outputMessage = new GetJoinedRoomsMessageOffline();
            // The room list is copied now, so joins or leaves that finish during the delay are not
            // reflected.
            outputMessage.response = new GetJoinedRoomsResponse
                {
                    status = TelbetoResponseStatus.SUCCESS,
                    rooms = new List<string>(_joinedRooms)
                };
            outputMessage.SetStateDONE();

            // The delegate runs after SIMULATED_DELAY (0.5 s), never during this call.
            DelayedCall.ExecuteAfterSeconds(() => { deleg(outputMessage); }, SIMULATED_DELAY);
        }

        public void JoinRoom(string name, JoinRoomMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            JoinRoomMessageOffline outputMessage = new JoinRoomMessageOffline(name);
            outputMessage.response = new JoinRoomResponse
                {
                    status = TelbetoResponseStatus.SUCCESS,
                    roomName = name
                };
            outputMessage.SetStateDONE();

            DelayedCall.ExecuteAfterSeconds(() =>
                {
                    // The room is recorded only when the callback fires, so a GetJoinedRooms
                    // issued within the delay won't list it; joining the same room twice adds the
                    // name twice.
                    _joinedRooms.Add(name);
                    deleg(outputMessage);
                }, SIMULATED_DELAY);
        }

        public void LeaveRoom(string name, LeaveRoomMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            LeaveRoomMessageOffline outputMessage = new LeaveRoomMessageOffline(name);
            outputMessage.SetStateDONE();

            DelayedCall.ExecuteAfterSeconds(() =>
            {
                // List.Remove deletes one occurrence and does nothing if the name is absent.
                _joinedRooms.Remove(name);
                deleg(outputMessage);
            }, SIMULATED_DELAY);
        }

        public void SubscribeToMessage(TelbetoClient.OnMessageDelegate deleg)
        {
            _onMessageDelegate += deleg;
        }
        public void UnsubscribeFromMessage(TelbetoClient.OnMessageDelegate deleg)
        {
            _onMessageDelegate -= deleg;
        }

        public void SendRoomMessage(string room, string message, SendRoomMessageMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            // With success false, the message is marked DONE and the echo below is scheduled.
            bool success = false;

            SendRoomMessageMessageOffline outputMessage = new SendRoomMessageMessageOffline(room, message);
            if (success)
                outputMessage.SetStateRESEND();
            else
                outputMessage.SetStateDONE();

            DelayedCall.ExecuteAfterSeconds(() => { deleg(outputMessage); }, SIMULATED_DELAY);

            if (!success)
            {
                // The echo fires at 1.5 × SIMULATED_DELAY (0.75 s), after the send response, under
                // a fixed sender nickname.
                DelayedCall.ExecuteAfterSeconds(() =>
                {
                    SimulateIncomingMessage("Lolo", room, message);
                }, SIMULATED_DELAY * 1.5f);
            }
        }
        #endregion // IMGOAPI

        #region Helper functions

        /// <summary>
        /// Holds handlers added through SubscribeToMessage; adding and removing work with no
        /// handlers, and removing an absent handler leaves it unchanged.
        /// </summary>
        private event TelbetoClient.OnMessageDelegate _onMessageDelegate;

        /// <summary>
        /// Builds a notification as if sent by another player, with an empty player id and local
        /// time, and raises it only when at least one handler exists.
        /// </summary>
        private void SimulateIncomingMessage(string nickname, string roomName, string messageStr)
        {
            ReceiveRoomMessageNotification notification = new ReceiveRoomMessageNotification()
            {
                fromPlayerInfo = new PlayerInfo()
                {
                    nickName = nickname,
                    playerId = string.Empty
                },
                message = messageStr,
                room = roomName,
                timestamp = DateTime.Now
            };
            if (_onMessageDelegate != null)
                _onMessageDelegate(notification);
        }

        #region Message Implementations

        private class GetJoinedRoomsMessageOffline : GetJoinedRoomsMessage
        {
            public GetJoinedRoomsMessageOffline()
                : base()
            { }

            public void SetStateDONE() { _state = State.DONE; }
        }

        private class JoinRoomMessageOffline : JoinRoomMessage
        {
            public JoinRoomMessageOffline(string roomName)
                : base(roomName)
            { }

            public void SetStateDONE() { _state = State.DONE; }
        }

        private class LeaveRoomMessageOffline : LeaveRoomMessage
        {
            public LeaveRoomMessageOffline(string roomName)
                : base(roomName)
            { }

            public void SetStateDONE() { _state = State.DONE; }
        }

        private class SendRoomMessageMessageOffline : SendRoomMessageMessage
        {
            public SendRoomMessageMessageOffline(string room, string message)
                : base(room, message)
            { }

            public void SetStateDONE() { _state = State.DONE; }

            /// <summary>
            /// Models a failed send: ERROR state, FAILURE status and a hold-and-resend action; it
            /// writes into the inherited response, so that object must be non-null.
            /// </summary>
            public void SetStateRESEND() 
            {
                _state = State.ERROR;
                response.status = TelbetoResponseStatus.FAILURE;
                response.action = ErrorAction.HOLD_AND_RESEND;
            }
        }
        #endregion //Message Implementations

        #endregion //Helper functions

        #region Properties

        /// <summary>
        /// Shared delay in seconds for every simulated reply.
        /// </summary>
        private const float SIMULATED_DELAY = 0.5f;

        /// <summary>
        /// Room names in join order; duplicates are possible.
        /// </summary>
        private List<string> _joinedRooms = new List<string>();

        #endregion // Properties
    }
}
