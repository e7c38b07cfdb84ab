using System;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Sent by the server with the session id of this connection.
	/// </summary>
	public class SessionNotification : AbstractTelbetoMessage
	{
		public SessionNotification()
		{
		}

		public string session
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "SessionNotification: " +
				"\n  session: " + session +
				"\n  passthrough: " + passthrough;
		}
	}
}
