using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the authenticate session request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class AuthenticateSessionMessage : TelbetoMessage<AuthenticateSessionRequest, AuthenticateSessionResponse>
	{
		public delegate void OnResponse(AuthenticateSessionMessage authenticateSessionMessage);

		public AuthenticateSessionMessage.OnResponse onResponse;

		public AuthenticateSessionMessage(string loginId, string sessionId, string gameId) : this(new AuthenticateSessionRequest(loginId, sessionId, gameId))
		{
		}

		public AuthenticateSessionMessage(AuthenticateSessionRequest req) : base(req)
		{
		}

		public void Send(AuthenticateSessionMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(AuthenticateSessionMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			base.CompleteRequest();
			if (this.onResponse != null)
			{
				this.onResponse(this);
			}
		}
	}
}
