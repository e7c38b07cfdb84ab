/*
 * Holds the joined chat room's name alongside the status fields inherited from the base response.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response naming the chat room joined.
	/// </summary>
	public class JoinRoomResponse : AbstractTelbetoResponseMessage
	{
		public JoinRoomResponse()
		{
		}

		public string roomName
		{
			get;
			set;
		}

		public override string ToString()
		{
			// Status lines come last, after roomName.
			return "JoinRoomResponse: " +
				"\n  roomName: " + roomName +
				"\n  " + StatusToString();
		}
	}
}
