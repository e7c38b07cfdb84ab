/*
 * Names one chat room to join. The sent line starts with the class name, which is what separates
 * this request from LeaveRoomRequest, since both have the same field.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to join a chat room.
	/// </summary>
	public class JoinRoomRequest : AbstractTelbetoMessage
	{
		public JoinRoomRequest(string roomName)
		{
			this.roomName = roomName;
			this.passthrough = null;
		}

		public JoinRoomRequest()
		{
		}

		public string roomName
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "JoinRoomRequest: " +
				"\n  roomName: " + roomName +
				"\n  passthrough: " + passthrough;
		}
	}
}
