using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the approve join group request request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class ApproveJoinGroupRequestMessage : TelbetoMessage<ApproveJoinGroupRequestRequest, ApproveJoinGroupRequestResponse>
	{
		public delegate void OnResponse(ApproveJoinGroupRequestMessage approveJoinGroupRequestMessage);

		public ApproveJoinGroupRequestMessage.OnResponse onResponse;

		public ApproveJoinGroupRequestMessage(string requestId, int maxGroupSize) : this(new ApproveJoinGroupRequestRequest(requestId, maxGroupSize))
		{
		}

		public ApproveJoinGroupRequestMessage(ApproveJoinGroupRequestRequest req) : base(req)
		{
		}

		public void Send(ApproveJoinGroupRequestMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(ApproveJoinGroupRequestMessage.OnResponse deleg, float timeout)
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
