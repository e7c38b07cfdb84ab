using System;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Pushed by the server when another player sends this player a private chat message.
	/// </summary>
	public class ReceivePrivateMessageNotification : AbstractTelbetoMessage
	{
		public ReceivePrivateMessageNotification()
		{
		}

		public PlayerInfo fromPlayerInfo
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
			return "ReceivePrivateMessageNotification: " +
				"\n  fromPlayerInfo: \n" + fromPlayerInfo +
				"\n  message: " + message +
				"\n  passthrough: " + passthrough;
		}
	}
}
