using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get all my group member attributes request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetAllMyGroupMemberAttributesMessage : TelbetoMessage<GetAllMyGroupMemberAttributesRequest, GetAllMyGroupMemberAttributesResponse>
	{
		public delegate void OnResponse(GetAllMyGroupMemberAttributesMessage getAllMyGroupMemberAttributesMessage);

		public GetAllMyGroupMemberAttributesMessage.OnResponse onResponse;

		public GetAllMyGroupMemberAttributesMessage(string groupName, string groupType, int pageIndex, int attributeSize) : this(new GetAllMyGroupMemberAttributesRequest(groupName, groupType, pageIndex, attributeSize))
		{
		}

		public GetAllMyGroupMemberAttributesMessage(GetAllMyGroupMemberAttributesRequest req) : base(req)
		{
		}

		public void Send(GetAllMyGroupMemberAttributesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetAllMyGroupMemberAttributesMessage.OnResponse deleg, float timeout)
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
