using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the delete all my group member attributes request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class DeleteAllMyGroupMemberAttributesMessage : TelbetoMessage<DeleteAllMyGroupMemberAttributesRequest, DeleteAllMyGroupMemberAttributesResponse>
	{
		public delegate void OnResponse(DeleteAllMyGroupMemberAttributesMessage deleteAllMyGroupMemberAttributesMessage);

		public DeleteAllMyGroupMemberAttributesMessage.OnResponse onResponse;

		public DeleteAllMyGroupMemberAttributesMessage(string groupName, string groupType) : this(new DeleteAllMyGroupMemberAttributesRequest(groupName, groupType))
		{
		}

		public DeleteAllMyGroupMemberAttributesMessage(DeleteAllMyGroupMemberAttributesRequest req) : base(req)
		{
		}

		public void Send(DeleteAllMyGroupMemberAttributesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(DeleteAllMyGroupMemberAttributesMessage.OnResponse deleg, float timeout)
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
