using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the delete all group member attributes request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class DeleteAllGroupMemberAttributesMessage : TelbetoMessage<DeleteAllGroupMemberAttributesRequest, DeleteAllGroupMemberAttributesResponse>
	{
		public delegate void OnResponse(DeleteAllGroupMemberAttributesMessage deleteAllGroupMemberAttributesMessage);

		public DeleteAllGroupMemberAttributesMessage.OnResponse onResponse;

		public DeleteAllGroupMemberAttributesMessage(string groupName, string groupType, List<string> playerIds) : this(new DeleteAllGroupMemberAttributesRequest(groupName, groupType, playerIds))
		{
		}

		public DeleteAllGroupMemberAttributesMessage(DeleteAllGroupMemberAttributesRequest req) : base(req)
		{
		}

		public void Send(DeleteAllGroupMemberAttributesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(DeleteAllGroupMemberAttributesMessage.OnResponse deleg, float timeout)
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
