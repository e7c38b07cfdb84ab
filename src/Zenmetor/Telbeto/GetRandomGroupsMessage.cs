using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get random groups request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetRandomGroupsMessage : TelbetoMessage<GetRandomGroupsRequest, GetRandomGroupsResponse>
	{
		public delegate void OnResponse(GetRandomGroupsMessage getRandomGroupsMessage);

		public GetRandomGroupsMessage.OnResponse onResponse;

		public GetRandomGroupsMessage(string groupType, int groupSizeMin, int groupSizeMax, int maxGroupsReturned) : this(new GetRandomGroupsRequest(groupType, groupSizeMin, groupSizeMax, maxGroupsReturned))
		{
		}

		public GetRandomGroupsMessage(GetRandomGroupsRequest req) : base(req)
		{
		}

		public void Send(GetRandomGroupsMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetRandomGroupsMessage.OnResponse deleg, float timeout)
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
