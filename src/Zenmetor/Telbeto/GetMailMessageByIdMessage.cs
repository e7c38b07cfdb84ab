using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get mail message by id request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetMailMessageByIdMessage : TelbetoMessage<GetMailMessageByIdRequest, GetMailMessageByIdResponse>
	{
		public delegate void OnResponse(GetMailMessageByIdMessage getMailMessageByIdMessage);

		public GetMailMessageByIdMessage.OnResponse onResponse;

		public GetMailMessageByIdMessage(string id) : this(new GetMailMessageByIdRequest(id))
		{
		}

		public GetMailMessageByIdMessage(GetMailMessageByIdRequest req) : base(req)
		{
		}

		public void Send(GetMailMessageByIdMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetMailMessageByIdMessage.OnResponse deleg, float timeout)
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
