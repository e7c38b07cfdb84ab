/*
 * Routes the chat interface to the live service, passing the optional timeout through untouched,
 * including null.
 */
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Live chat: each call is forwarded unchanged to the Telbeto singletons, which own responses and
    /// timeouts.
    /// </summary>
    public class ChatAPITelbeTo : IChatAPI
    {
        public void GetJoinedRooms(GetJoinedRoomsMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            Telbeto.Instance.GetJoinedRooms(deleg, timeoutInSeconds);
        }

        public void JoinRoom(string roomName, JoinRoomMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            Telbeto.Instance.JoinRoom(roomName, deleg, timeoutInSeconds);
        }

        public void LeaveRoom(string roomName, LeaveRoomMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            Telbeto.Instance.LeaveRoom(roomName, deleg, timeoutInSeconds);
        }

        public void SubscribeToMessage(TelbetoClient.OnMessageDelegate deleg)
        {
            // Subscriptions go to TelbetoClient rather than Telbeto and are registered only for
            // the ReceiveRoomMessageNotification type, the same notification the offline version
            // raises.
            TelbetoClient.Instance.SubscribeToMessage(typeof(ReceiveRoomMessageNotification), deleg);
        }
        public void UnsubscribeFromMessage(TelbetoClient.OnMessageDelegate deleg)
        {
            // Unsubscribing must use the same delegate and notification type that were registered.
            TelbetoClient.Instance.UnsubscribeFromMessage(typeof(ReceiveRoomMessageNotification), deleg);
        }

        public void SendRoomMessage(string room, string message, SendRoomMessageMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            Telbeto.Instance.SendRoomMessage(room, message, deleg, timeoutInSeconds);
        }
    }
}
