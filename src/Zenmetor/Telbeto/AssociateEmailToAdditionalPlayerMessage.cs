/*
 * Ties one request to one caller callback: both constructors end at the base with a request, each
 * Send stores the callback before the base send, and the CompleteRequest override hands this
 * message to that callback.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the associate email to additional player request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class AssociateEmailToAdditionalPlayerMessage : TelbetoMessage<AssociateEmailToAdditionalPlayerRequest, AssociateEmailToAdditionalPlayerResponse>
	{
		public delegate void OnResponse(AssociateEmailToAdditionalPlayerMessage associateEmailToAdditionalPlayerMessage);

		public AssociateEmailToAdditionalPlayerMessage.OnResponse onResponse;

		public AssociateEmailToAdditionalPlayerMessage(string loginId, string email, string password, string gameId, PlatformType platform, string store) : this(new AssociateEmailToAdditionalPlayerRequest(loginId, email, password, gameId, platform, store))
		{
		}

		public AssociateEmailToAdditionalPlayerMessage(AssociateEmailToAdditionalPlayerRequest req) : base(req)
		{
		}

		public void Send(AssociateEmailToAdditionalPlayerMessage.OnResponse deleg)
		{
			// The callback is set before the base send, so a completion reached during that send
			// already finds it; a second Send replaces the first callback.
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(AssociateEmailToAdditionalPlayerMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			// Base completion runs before the callback is called; with no callback set, completion
			// ends there.
			base.CompleteRequest();
			if (this.onResponse != null)
			{
				this.onResponse(this);
			}
		}
	}
}
