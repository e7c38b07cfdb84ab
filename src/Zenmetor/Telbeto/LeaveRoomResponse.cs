using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to leaving a chat room.
	/// </summary>
	public class LeaveRoomResponse : AbstractTelbetoResponseMessage
	{
		public LeaveRoomResponse()
		{
		}

		public override string ToString()
		{
			return "LeaveRoomResponse: " +
				"\n  " + StatusToString();
		}
	}
}
