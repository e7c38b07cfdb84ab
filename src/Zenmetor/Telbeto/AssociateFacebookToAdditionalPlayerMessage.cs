/*
 * Pairs the associate request with its response type. The long constructor builds the request from
 * the login, client, game, platform and store values. Send stores the callback and then asks the
 * base to send, with or without a timeout. CompleteRequest lets the base finish first and only
 * then calls the callback.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the associate facebook to additional player request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class AssociateFacebookToAdditionalPlayerMessage : TelbetoMessage<AssociateFacebookToAdditionalPlayerRequest, AssociateFacebookToAdditionalPlayerResponse>
	{
		public delegate void OnResponse(AssociateFacebookToAdditionalPlayerMessage associateFacebookToAdditionalPlayerMessage);

		public AssociateFacebookToAdditionalPlayerMessage.OnResponse onResponse;

		public AssociateFacebookToAdditionalPlayerMessage(string loginId, string accessToken, string clientId, string clientSecret, string gameId, PlatformType platform, string store) : this(new AssociateFacebookToAdditionalPlayerRequest(loginId, accessToken, clientId, clientSecret, gameId, platform, store))
		{
		}

		public AssociateFacebookToAdditionalPlayerMessage(AssociateFacebookToAdditionalPlayerRequest req) : base(req)
		{
		}

		public void Send(AssociateFacebookToAdditionalPlayerMessage.OnResponse deleg)
		{
			// The callback is stored before sending, so a completion that arrives during base.Send
			// still finds it. Each Send replaces the callback set by an earlier one.
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(AssociateFacebookToAdditionalPlayerMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			// The base completes first, so the callback sees the message in its finished state.
			base.CompleteRequest();
			if (this.onResponse != null)
			{
				this.onResponse(this);
			}
		}
	}
}
