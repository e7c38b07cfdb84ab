using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get sent mail messages request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetSentMailMessagesMessage : TelbetoMessage<GetSentMailMessagesRequest, GetSentMailMessagesResponse>
	{
		public delegate void OnResponse(GetSentMailMessagesMessage getSentMailMessagesMessage);

		public GetSentMailMessagesMessage.OnResponse onResponse;

		public GetSentMailMessagesMessage(int page, int size, List<string> tags) : this(new GetSentMailMessagesRequest(page, size, tags))
		{
		}

		public GetSentMailMessagesMessage(int page, int size) : this(new GetSentMailMessagesRequest(page, size))
		{
		}

		public GetSentMailMessagesMessage(GetSentMailMessagesRequest req) : base(req)
		{
		}

		public void Send(GetSentMailMessagesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetSentMailMessagesMessage.OnResponse deleg, float timeout)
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
