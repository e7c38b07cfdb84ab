using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the set group member attributes request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class SetGroupMemberAttributesMessage : TelbetoMessage<SetGroupMemberAttributesRequest, SetGroupMemberAttributesResponse>
	{
		public delegate void OnResponse(SetGroupMemberAttributesMessage setGroupMemberAttributesMessage);

		public SetGroupMemberAttributesMessage.OnResponse onResponse;

		public SetGroupMemberAttributesMessage(string groupName, string groupType, List<string> playerIds, List<PlayerAttribute> attributes) : this(new SetGroupMemberAttributesRequest(groupName, groupType, playerIds, attributes))
		{
		}

		public SetGroupMemberAttributesMessage(SetGroupMemberAttributesRequest req) : base(req)
		{
		}

		public void Send(SetGroupMemberAttributesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(SetGroupMemberAttributesMessage.OnResponse deleg, float timeout)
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
