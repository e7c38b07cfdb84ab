/*
 * Pairs CreateGroupRequest with CreateGroupResponse. Two convenience constructors build the
 * request, one with and one without the unique-invite and unique-join flags. The shorter one
 * leaves those flags to the request's own shorter constructor. Send stores the callback before
 * asking the base to send, and CompleteRequest lets the base finish before calling that callback.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the create group request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class CreateGroupMessage : TelbetoMessage<CreateGroupRequest, CreateGroupResponse>
	{
		public delegate void OnResponse(CreateGroupMessage createGroupMessage);

		public CreateGroupMessage.OnResponse onResponse;

		public CreateGroupMessage(string groupName, string groupType, List<GroupAttribute> attributes, bool isGroupOpen, CreateGroupRequest.OwnerAbandonBehaviour ownerAbandonBehaviour, bool uniqueInvitesOnly, bool uniqueJoinRequestsOnly) : this(new CreateGroupRequest(groupName, groupType, attributes, isGroupOpen, ownerAbandonBehaviour, uniqueInvitesOnly, uniqueJoinRequestsOnly))
		{
		}

		/// <summary>
		/// Passes only five values, so the unique flags are whatever the five-argument
		/// CreateGroupRequest constructor sets.
		/// </summary>
		public CreateGroupMessage(string groupName, string groupType, List<GroupAttribute> attributes, bool isGroupOpen, CreateGroupRequest.OwnerAbandonBehaviour ownerAbandonBehaviour) : this(new CreateGroupRequest(groupName, groupType, attributes, isGroupOpen, ownerAbandonBehaviour))
		{
		}

		public CreateGroupMessage(CreateGroupRequest req) : base(req)
		{
		}

		public void Send(CreateGroupMessage.OnResponse deleg)
		{
			// The callback is set before the send, and each Send replaces any earlier callback.
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(CreateGroupMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			// The base completes the request first, and only then is the callback called.
			base.CompleteRequest();
			if (this.onResponse != null)
			{
				this.onResponse(this);
			}
		}
	}
}
