using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the send join group invite request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class SendJoinGroupInviteMessage : TelbetoMessage<SendJoinGroupInviteRequest, SendJoinGroupInviteResponse>
	{
		public delegate void OnResponse(SendJoinGroupInviteMessage sendJoinGroupInviteMessage);

		public SendJoinGroupInviteMessage.OnResponse onResponse;

		public SendJoinGroupInviteMessage(string groupName, string groupType, string playerId, long expirationInMillis) : this(new SendJoinGroupInviteRequest(groupName, groupType, playerId, expirationInMillis))
		{
		}

		public SendJoinGroupInviteMessage(SendJoinGroupInviteRequest req) : base(req)
		{
		}

		public void Send(SendJoinGroupInviteMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(SendJoinGroupInviteMessage.OnResponse deleg, float timeout)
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
