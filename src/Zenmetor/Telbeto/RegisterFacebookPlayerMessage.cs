using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the register facebook player request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class RegisterFacebookPlayerMessage : TelbetoMessage<RegisterFacebookPlayerRequest, RegisterFacebookPlayerResponse>
	{
		public delegate void OnResponse(RegisterFacebookPlayerMessage registerFacebookPlayerMessage);

		public RegisterFacebookPlayerMessage.OnResponse onResponse;

		public RegisterFacebookPlayerMessage(string loginId, string accessToken, string clientId, string clientSecret, string gameId) : this(new RegisterFacebookPlayerRequest(loginId, accessToken, clientId, clientSecret, gameId))
		{
		}

		public RegisterFacebookPlayerMessage(RegisterFacebookPlayerRequest req) : base(req)
		{
		}

		public void Send(RegisterFacebookPlayerMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(RegisterFacebookPlayerMessage.OnResponse deleg, float timeout)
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
