using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get mail request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetMailMessage : TelbetoMessage<GetMailRequest, GetMailResponse>
	{
		public delegate void OnResponse(GetMailMessage getMailMessage);

		public GetMailMessage.OnResponse onResponse;

		public GetMailMessage(int page, int size, bool unreadMessagesOnly, List<string> tags) : this(new GetMailRequest(page, size, unreadMessagesOnly, tags))
		{
		}

		public GetMailMessage(int page, int size, bool unreadMessagesOnly) : this(new GetMailRequest(page, size, unreadMessagesOnly))
		{
		}

		public GetMailMessage(GetMailRequest req) : base(req)
		{
		}

		public void Send(GetMailMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetMailMessage.OnResponse deleg, float timeout)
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
