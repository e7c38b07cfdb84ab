using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get all group member attributes request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetAllGroupMemberAttributesMessage : TelbetoMessage<GetAllGroupMemberAttributesRequest, GetAllGroupMemberAttributesResponse>
	{
		public delegate void OnResponse(GetAllGroupMemberAttributesMessage getAllGroupMemberAttributesMessage);

		public GetAllGroupMemberAttributesMessage.OnResponse onResponse;

		public GetAllGroupMemberAttributesMessage(string groupName, string groupType, List<string> playerIds, int pageIndex, int memberSize) : this(new GetAllGroupMemberAttributesRequest(groupName, groupType, playerIds, pageIndex, memberSize))
		{
		}

		public GetAllGroupMemberAttributesMessage(GetAllGroupMemberAttributesRequest req) : base(req)
		{
		}

		public void Send(GetAllGroupMemberAttributesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetAllGroupMemberAttributesMessage.OnResponse deleg, float timeout)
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
