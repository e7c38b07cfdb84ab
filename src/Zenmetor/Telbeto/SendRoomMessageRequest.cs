/*
 * Carries a chat message for the room named in room. It mirrors SendPrivateMessageRequest, with a
 * room in place of a recipient.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to post a message to a chat room.
	/// </summary>
	public class SendRoomMessageRequest : AbstractTelbetoMessage
	{
		public SendRoomMessageRequest(string room, string message)
		{
			this.room = room;
			this.message = message;
			this.passthrough = null;
		}

		public SendRoomMessageRequest()
		{
		}

		public string room
		{
			get;
			set;
		}

		public string message
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "SendRoomMessageRequest: " +
				"\n  room: " + room +
				"\n  message: " + message +
				"\n  passthrough: " + passthrough;
		}
	}
}
