using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get my groups request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetMyGroupsMessage : TelbetoMessage<GetMyGroupsRequest, GetMyGroupsResponse>
	{
		public delegate void OnResponse(GetMyGroupsMessage getMyGroupsMessage);

		public GetMyGroupsMessage.OnResponse onResponse;

		public GetMyGroupsMessage(string groupType) : this(new GetMyGroupsRequest(groupType))
		{
		}

		public GetMyGroupsMessage(GetMyGroupsRequest req) : base(req)
		{
		}

		public void Send(GetMyGroupsMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetMyGroupsMessage.OnResponse deleg, float timeout)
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
