using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the authenticate player request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class AuthenticatePlayerMessage : TelbetoMessage<AuthenticatePlayerRequest, AuthenticatePlayerResponse>
	{
		public delegate void OnResponse(AuthenticatePlayerMessage authenticatePlayerMessage);

		public AuthenticatePlayerMessage.OnResponse onResponse;

		public AuthenticatePlayerMessage(string loginId, string password, string gameId, PlatformType platform, string store) : this(new AuthenticatePlayerRequest(loginId, password, gameId, platform, store))
		{
		}

		public AuthenticatePlayerMessage(AuthenticatePlayerRequest req) : base(req)
		{
		}

		public void Send(AuthenticatePlayerMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(AuthenticatePlayerMessage.OnResponse deleg, float timeout)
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
