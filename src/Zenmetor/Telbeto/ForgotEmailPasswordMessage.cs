/*
 * Builds a forgot email password request from an email and game id, and optionally a language
 * code. It sends the request through the base message and reports its completion to a single
 * stored callback.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the forgot email password request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class ForgotEmailPasswordMessage : TelbetoMessage<ForgotEmailPasswordRequest, ForgotEmailPasswordResponse>
	{
		public delegate void OnResponse(ForgotEmailPasswordMessage forgotEmailPasswordMessage);

		public ForgotEmailPasswordMessage.OnResponse onResponse;

		public ForgotEmailPasswordMessage(string email, string gameId) : this(new ForgotEmailPasswordRequest(email, gameId))
		{
		}

		public ForgotEmailPasswordMessage(string email, string gameId, string languageCode) : this(new ForgotEmailPasswordRequest(email, gameId, languageCode))
		{
		}

		public ForgotEmailPasswordMessage(ForgotEmailPasswordRequest req) : base(req)
		{
		}

		public void Send(ForgotEmailPasswordMessage.OnResponse deleg)
		{
			// The callback is stored before sending so that it is in place when CompleteRequest
			// runs, and calling Send again replaces it.
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(ForgotEmailPasswordMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			// The base completion runs first, so whatever it sets is in place before the callback
			// reads this message. A null callback is skipped.
			base.CompleteRequest();
			if (this.onResponse != null)
			{
				this.onResponse(this);
			}
		}
	}
}
