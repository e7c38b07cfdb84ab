using System;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Pushed by the server when a player posts a message to a chat room this player is in.
	/// </summary>
	public class ReceiveRoomMessageNotification : AbstractTelbetoMessage
	{
		public ReceiveRoomMessageNotification()
		{
		}

		public PlayerInfo fromPlayerInfo
		{
			get;
			set;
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

		public DateTime timestamp
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "ReceiveRoomMessageNotification: " +
				"\n  fromPlayerInfo: \n" + fromPlayerInfo +
				"\n  room: " + room +
				"\n  message: " + message +
				"\n  timestamp: " + timestamp +
				"\n  passthrough: " + passthrough;
		}
	}
}
