/*
 * Asks for the players in the chat room named roomName. It has the same single field as
 * JoinRoomRequest and LeaveRoomRequest, and only the class name written at the start of the sent
 * line tells them apart.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request for the players in a chat room.
	/// </summary>
	public class GetPlayersInRoomRequest : AbstractTelbetoMessage
	{
		public GetPlayersInRoomRequest(string roomName)
		{
			this.roomName = roomName;
			this.passthrough = null;
		}

		public GetPlayersInRoomRequest()
		{
		}

		public string roomName
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "GetPlayersInRoomRequest: " +
				"\n  roomName: " + roomName +
				"\n  passthrough: " + passthrough;
		}
	}
}
