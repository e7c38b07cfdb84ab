using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get group member attributes for players request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetGroupMemberAttributesForPlayersMessage : TelbetoMessage<GetGroupMemberAttributesForPlayersRequest, GetGroupMemberAttributesForPlayersResponse>
	{
		public delegate void OnResponse(GetGroupMemberAttributesForPlayersMessage getGroupMemberAttributesForPlayersMessage);

		public GetGroupMemberAttributesForPlayersMessage.OnResponse onResponse;

		public GetGroupMemberAttributesForPlayersMessage(string groupName, string groupType, List<string> playerIds, List<string> attributeNames) : this(new GetGroupMemberAttributesForPlayersRequest(groupName, groupType, playerIds, attributeNames))
		{
		}

		public GetGroupMemberAttributesForPlayersMessage(GetGroupMemberAttributesForPlayersRequest req) : base(req)
		{
		}

		public void Send(GetGroupMemberAttributesForPlayersMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetGroupMemberAttributesForPlayersMessage.OnResponse deleg, float timeout)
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
