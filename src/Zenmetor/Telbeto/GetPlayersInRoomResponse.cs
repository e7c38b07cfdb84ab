using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to a request for the players in a chat room.
	/// </summary>
	public class GetPlayersInRoomResponse : AbstractTelbetoResponseMessage
	{
		public GetPlayersInRoomResponse()
		{
		}

		public override string ToString()
		{
			return "GetPlayersInRoomResponse: " +
				"\n  " + StatusToString();
		}
	}
}
