using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the send join group request request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class SendJoinGroupRequestMessage : TelbetoMessage<SendJoinGroupRequestRequest, SendJoinGroupRequestResponse>
	{
		public delegate void OnResponse(SendJoinGroupRequestMessage sendJoinGroupRequestMessage);

		public SendJoinGroupRequestMessage.OnResponse onResponse;

		public SendJoinGroupRequestMessage(string groupName, string groupType, int maxGroupSize) : this(new SendJoinGroupRequestRequest(groupName, groupType, maxGroupSize))
		{
		}

		public SendJoinGroupRequestMessage(SendJoinGroupRequestRequest req) : base(req)
		{
		}

		public void Send(SendJoinGroupRequestMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(SendJoinGroupRequestMessage.OnResponse deleg, float timeout)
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
