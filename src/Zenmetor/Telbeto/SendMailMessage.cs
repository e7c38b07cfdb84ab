/*
 * Builds a mail request from sender, recipient, subject, body and tags, with an optional expiry.
 * It sends the request through the base TelbetoMessage and passes itself to onResponse once the
 * base completes it.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the send mail request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class SendMailMessage : TelbetoMessage<SendMailRequest, SendMailResponse>
	{
		public delegate void OnResponse(SendMailMessage sendMailMessage);

		public SendMailMessage.OnResponse onResponse;

		public SendMailMessage(string fromPlayerId, string toPlayerId, string subject, string body, List<string> tags, DateTime? expiryDate) : this(new SendMailRequest(fromPlayerId, toPlayerId, subject, body, tags, expiryDate))
		{
		}

		/// <summary>
		/// Leaves out expiryDate and uses SendMailRequest's five-argument constructor instead.
		/// </summary>
		public SendMailMessage(string fromPlayerId, string toPlayerId, string subject, string body, List<string> tags) : this(new SendMailRequest(fromPlayerId, toPlayerId, subject, body, tags))
		{
		}

		public SendMailMessage(SendMailRequest req) : base(req)
		{
		}

		public void Send(SendMailMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(SendMailMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			// Base completion runs before the callback; a null onResponse is skipped.
			base.CompleteRequest();
			if (this.onResponse != null)
			{
				this.onResponse(this);
			}
		}
	}
}
