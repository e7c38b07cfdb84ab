/*
 * Pairs one sign-in request, built from the six values or passed in whole, with a callback that
 * the CompleteRequest override calls with this message after the base completion has run.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the authenticate email player request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class AuthenticateEmailPlayerMessage : TelbetoMessage<AuthenticateEmailPlayerRequest, AuthenticateEmailPlayerResponse>
	{
		public delegate void OnResponse(AuthenticateEmailPlayerMessage authenticateEmailPlayerMessage);

		public AuthenticateEmailPlayerMessage.OnResponse onResponse;

		public AuthenticateEmailPlayerMessage(string loginId, string email, string password, string gameId, PlatformType platform, string store) : this(new AuthenticateEmailPlayerRequest(loginId, email, password, gameId, platform, store))
		{
		}

		public AuthenticateEmailPlayerMessage(AuthenticateEmailPlayerRequest req) : base(req)
		{
		}

		public void Send(AuthenticateEmailPlayerMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		/// <summary>
		/// Same as the one-argument Send, but the timeout goes on to the base send; the callback is
		/// still stored first.
		/// </summary>
		public void Send(AuthenticateEmailPlayerMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			base.CompleteRequest();
			// A null callback means the caller gets no word of completion.
			if (this.onResponse != null)
			{
				this.onResponse(this);
			}
		}
	}
}
