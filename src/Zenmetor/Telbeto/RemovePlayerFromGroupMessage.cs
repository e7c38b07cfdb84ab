using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the remove player from group request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class RemovePlayerFromGroupMessage : TelbetoMessage<RemovePlayerFromGroupRequest, RemovePlayerFromGroupResponse>
	{
		public delegate void OnResponse(RemovePlayerFromGroupMessage removePlayerFromGroupMessage);

		public RemovePlayerFromGroupMessage.OnResponse onResponse;

		public RemovePlayerFromGroupMessage(string groupName, string groupType, string playerId) : this(new RemovePlayerFromGroupRequest(groupName, groupType, playerId))
		{
		}

		public RemovePlayerFromGroupMessage(RemovePlayerFromGroupRequest req) : base(req)
		{
		}

		public void Send(RemovePlayerFromGroupMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(RemovePlayerFromGroupMessage.OnResponse deleg, float timeout)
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
