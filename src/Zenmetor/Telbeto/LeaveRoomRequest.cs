/*
 * Names one chat room to leave. It has the same roomName field as JoinRoomRequest and is told
 * apart only by the class name written at the start of the line.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to leave a chat room.
	/// </summary>
	public class LeaveRoomRequest : AbstractTelbetoMessage
	{
		public LeaveRoomRequest(string roomName)
		{
			this.roomName = roomName;
			this.passthrough = null;
		}

		public LeaveRoomRequest()
		{
		}

		public string roomName
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "LeaveRoomRequest: " +
				"\n  roomName: " + roomName +
				"\n  passthrough: " + passthrough;
		}
	}
}
