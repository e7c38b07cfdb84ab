using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the mark mail messages as read request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class MarkMailMessagesAsReadMessage : TelbetoMessage<MarkMailMessagesAsReadRequest, MarkMailMessagesAsReadResponse>
	{
		public delegate void OnResponse(MarkMailMessagesAsReadMessage markMailMessagesAsReadMessage);

		public MarkMailMessagesAsReadMessage.OnResponse onResponse;

		public MarkMailMessagesAsReadMessage(string recipientPlayerId, List<string> tags) : this(new MarkMailMessagesAsReadRequest(recipientPlayerId, tags))
		{
		}

		public MarkMailMessagesAsReadMessage(MarkMailMessagesAsReadRequest req) : base(req)
		{
		}

		public void Send(MarkMailMessagesAsReadMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(MarkMailMessagesAsReadMessage.OnResponse deleg, float timeout)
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
