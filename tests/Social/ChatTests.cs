using System.Collections.Generic;
using Xunit;
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3;

namespace Tests.Social
{
    public class ChatTests
    {
        // Offline, the clan room is joined, a message posted to it comes back to the room's listeners,
        // and leaving takes the room off the joined list.
        [Fact]
        public void JoinSendReadAndLeaveTheClanRoom()
        {
            IChatAPI chat = new ChatAPIOffline();
            var received = new List<ReceiveRoomMessageNotification>();
            // The cast assumes every message delivered to this subscriber is a room-message
            // notification; any other type would throw InvalidCastException inside the callback.
            chat.SubscribeToMessage(m => received.Add((ReceiveRoomMessageNotification)m));

            JoinRoomMessage joined = null;
            chat.JoinRoom("clan_GUILD", m => joined = m, null);
            // The join callback is what assigns joined, so the test waits until it has been set
            // before reading its fields.
            Frames.RunUntil(() => joined != null);
            Assert.True(joined.succeeded);
            Assert.Equal("clan_GUILD", joined.response.roomName);

            SendRoomMessageMessage sent = null;
            chat.SendRoomMessage("clan_GUILD", "hello clan", m => sent = m, null);
            // This waits on the notification rather than on sent, so the send callback must
            // already have fired by then, or sent.succeeded below dereferences null.
            Frames.RunUntil(() => received.Count > 0);
            Assert.True(sent.succeeded);
            Assert.Equal("clan_GUILD", received[0].room);
            Assert.Equal("hello clan", received[0].message);

            GetJoinedRoomsMessage rooms = null;
            chat.GetJoinedRooms(m => rooms = m, null);
            Frames.RunUntil(() => rooms != null);
            Assert.Equal(new[] { "clan_GUILD" }, rooms.response.rooms);

            LeaveRoomMessage left = null;
            chat.LeaveRoom("clan_GUILD", m => left = m, null);
            // Clearing rooms makes the later wait last until the fresh query answers, instead of
            // ending at once on the earlier list.
            rooms = null;
            Frames.RunUntil(() => left != null);
            chat.GetJoinedRooms(m => rooms = m, null);
            Frames.RunUntil(() => rooms != null);
            Assert.Empty(rooms.response.rooms);
        }
    }
}
