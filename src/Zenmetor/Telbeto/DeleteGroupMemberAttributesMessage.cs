/*
 * Routes the caller's delegate through the generic TelbetoMessage send-and-complete cycle: Send
 * stores it, then CompleteRequest calls it after the base class finishes.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the delete group member attributes request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class DeleteGroupMemberAttributesMessage : TelbetoMessage<DeleteGroupMemberAttributesRequest, DeleteGroupMemberAttributesResponse>
	{
		public delegate void OnResponse(DeleteGroupMemberAttributesMessage deleteGroupMemberAttributesMessage);

		public DeleteGroupMemberAttributesMessage.OnResponse onResponse;

		public DeleteGroupMemberAttributesMessage(string groupName, string groupType, List<string> playerIds, List<string> attributeNames) : this(new DeleteGroupMemberAttributesRequest(groupName, groupType, playerIds, attributeNames))
		{
		}

		public DeleteGroupMemberAttributesMessage(DeleteGroupMemberAttributesRequest req) : base(req)
		{
		}

		public void Send(DeleteGroupMemberAttributesMessage.OnResponse deleg)
		{
			// Each Send replaces any earlier delegate; it is stored before base.Send so it is in
			// place whenever completion arrives.
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(DeleteGroupMemberAttributesMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			// Base completion runs first so the delegate sees the finished message; with no
			// delegate set, completion is silent.
			base.CompleteRequest();
			if (this.onResponse != null)
			{
				this.onResponse(this);
			}
		}
	}
}
