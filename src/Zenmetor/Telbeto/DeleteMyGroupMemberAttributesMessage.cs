using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the delete my group member attributes request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class DeleteMyGroupMemberAttributesMessage : TelbetoMessage<DeleteMyGroupMemberAttributesRequest, DeleteMyGroupMemberAttributesResponse>
	{
		public delegate void OnResponse(DeleteMyGroupMemberAttributesMessage deleteMyGroupMemberAttributesMessage);

		public DeleteMyGroupMemberAttributesMessage.OnResponse onResponse;

		public DeleteMyGroupMemberAttributesMessage(string groupName, string groupType, List<string> attributeNames) : this(new DeleteMyGroupMemberAttributesRequest(groupName, groupType, attributeNames))
		{
		}

		public DeleteMyGroupMemberAttributesMessage(DeleteMyGroupMemberAttributesRequest req) : base(req)
		{
		}

		public void Send(DeleteMyGroupMemberAttributesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(DeleteMyGroupMemberAttributesMessage.OnResponse deleg, float timeout)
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
