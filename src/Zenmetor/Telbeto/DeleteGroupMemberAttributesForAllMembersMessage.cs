using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the delete group member attributes for all members request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class DeleteGroupMemberAttributesForAllMembersMessage : TelbetoMessage<DeleteGroupMemberAttributesForAllMembersRequest, DeleteGroupMemberAttributesForAllMembersResponse>
	{
		public delegate void OnResponse(DeleteGroupMemberAttributesForAllMembersMessage deleteGroupMemberAttributesForAllMembersMessage);

		public DeleteGroupMemberAttributesForAllMembersMessage.OnResponse onResponse;

		public DeleteGroupMemberAttributesForAllMembersMessage(string groupName, string groupType, List<string> attributeNames) : this(new DeleteGroupMemberAttributesForAllMembersRequest(groupName, groupType, attributeNames))
		{
		}

		public DeleteGroupMemberAttributesForAllMembersMessage(DeleteGroupMemberAttributesForAllMembersRequest req) : base(req)
		{
		}

		public void Send(DeleteGroupMemberAttributesForAllMembersMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(DeleteGroupMemberAttributesForAllMembersMessage.OnResponse deleg, float timeout)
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
