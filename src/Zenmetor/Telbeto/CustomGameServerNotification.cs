using System;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Pushed by the custom game server; the payload is its message as it sent it.
	/// </summary>
	public class CustomGameServerNotification : AbstractTelbetoMessage
	{
		public CustomGameServerNotification()
		{
		}

		public object payload
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "CustomGameServerNotification: " +
				"\n  payload: " + payload +
				"\n  passthrough: " + passthrough;
		}
	}
}
