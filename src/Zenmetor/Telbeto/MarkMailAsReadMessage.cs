using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the mark mail as read request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class MarkMailAsReadMessage : TelbetoMessage<MarkMailAsReadRequest, MarkMailAsReadResponse>
	{
		public delegate void OnResponse(MarkMailAsReadMessage markMailAsReadMessage);

		public MarkMailAsReadMessage.OnResponse onResponse;

		public MarkMailAsReadMessage(string id) : this(new MarkMailAsReadRequest(id))
		{
		}

		public MarkMailAsReadMessage(MarkMailAsReadRequest req) : base(req)
		{
		}

		public void Send(MarkMailAsReadMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(MarkMailAsReadMessage.OnResponse deleg, float timeout)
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
