/*
 * Pairs the authenticate request with its response type. The long constructor builds the request
 * from the credentials, game, platform and store values. Both Send overloads store the callback
 * and then call the base send. On completion the base runs first, then the callback if one is set.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the authenticate facebook player request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class AuthenticateFacebookPlayerMessage : TelbetoMessage<AuthenticateFacebookPlayerRequest, AuthenticateFacebookPlayerResponse>
	{
		public delegate void OnResponse(AuthenticateFacebookPlayerMessage authenticateFacebookPlayerMessage);

		public AuthenticateFacebookPlayerMessage.OnResponse onResponse;

		public AuthenticateFacebookPlayerMessage(string loginId, string accessToken, string clientId, string clientSecret, string gameId, PlatformType platform, string store) : this(new AuthenticateFacebookPlayerRequest(loginId, accessToken, clientId, clientSecret, gameId, platform, store))
		{
		}

		public AuthenticateFacebookPlayerMessage(AuthenticateFacebookPlayerRequest req) : base(req)
		{
		}

		public void Send(AuthenticateFacebookPlayerMessage.OnResponse deleg)
		{
			// The callback is set before base.Send, so it is in place however soon the completion
			// comes. A later Send overwrites it.
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(AuthenticateFacebookPlayerMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			// The callback runs after the base has completed the request.
			base.CompleteRequest();
			if (this.onResponse != null)
			{
				this.onResponse(this);
			}
		}
	}
}
