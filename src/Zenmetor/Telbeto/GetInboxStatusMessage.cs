using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get inbox status request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetInboxStatusMessage : TelbetoMessage<GetInboxStatusRequest, GetInboxStatusResponse>
	{
		public delegate void OnResponse(GetInboxStatusMessage getInboxStatusMessage);

		public GetInboxStatusMessage.OnResponse onResponse;

		public GetInboxStatusMessage(List<string> tags) : this(new GetInboxStatusRequest(tags))
		{
		}

		public GetInboxStatusMessage() : this(new GetInboxStatusRequest())
		{
		}

		public GetInboxStatusMessage(GetInboxStatusRequest req) : base(req)
		{
		}

		public void Send(GetInboxStatusMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetInboxStatusMessage.OnResponse deleg, float timeout)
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
