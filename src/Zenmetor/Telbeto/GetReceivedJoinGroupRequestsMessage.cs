using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get received join group requests request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetReceivedJoinGroupRequestsMessage : TelbetoMessage<GetReceivedJoinGroupRequestsRequest, GetReceivedJoinGroupRequestsResponse>
	{
		public delegate void OnResponse(GetReceivedJoinGroupRequestsMessage getReceivedJoinGroupRequestsMessage);

		public GetReceivedJoinGroupRequestsMessage.OnResponse onResponse;

		public GetReceivedJoinGroupRequestsMessage(string groupType) : this(new GetReceivedJoinGroupRequestsRequest(groupType))
		{
		}

		public GetReceivedJoinGroupRequestsMessage(GetReceivedJoinGroupRequestsRequest req) : base(req)
		{
		}

		public void Send(GetReceivedJoinGroupRequestsMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetReceivedJoinGroupRequestsMessage.OnResponse deleg, float timeout)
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
