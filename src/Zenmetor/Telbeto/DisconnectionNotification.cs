using System;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Sent by the server before it closes the connection, with the reason.
	/// </summary>
	public class DisconnectionNotification : AbstractTelbetoMessage
	{
		public DisconnectionNotification()
		{
		}

		public string reason
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "DisconnectionNotification: " +
				"\n  reason: " + reason +
				"\n  passthrough: " + passthrough;
		}
	}
}
