using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get my received group invites request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetMyReceivedGroupInvitesMessage : TelbetoMessage<GetMyReceivedGroupInvitesRequest, GetMyReceivedGroupInvitesResponse>
	{
		public delegate void OnResponse(GetMyReceivedGroupInvitesMessage getMyReceivedGroupInvitesMessage);

		public GetMyReceivedGroupInvitesMessage.OnResponse onResponse;

		public GetMyReceivedGroupInvitesMessage(string groupType) : this(new GetMyReceivedGroupInvitesRequest(groupType))
		{
		}

		public GetMyReceivedGroupInvitesMessage(GetMyReceivedGroupInvitesRequest req) : base(req)
		{
		}

		public void Send(GetMyReceivedGroupInvitesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetMyReceivedGroupInvitesMessage.OnResponse deleg, float timeout)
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
