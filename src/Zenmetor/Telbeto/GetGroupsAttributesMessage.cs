using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get groups attributes request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetGroupsAttributesMessage : TelbetoMessage<GetGroupsAttributesRequest, GetGroupsAttributesResponse>
	{
		public delegate void OnResponse(GetGroupsAttributesMessage getGroupsAttributesMessage);

		public GetGroupsAttributesMessage.OnResponse onResponse;

		public GetGroupsAttributesMessage(List<GroupDescriptor> groups) : this(new GetGroupsAttributesRequest(groups))
		{
		}

		public GetGroupsAttributesMessage(GetGroupsAttributesRequest req) : base(req)
		{
		}

		public void Send(GetGroupsAttributesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetGroupsAttributesMessage.OnResponse deleg, float timeout)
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
