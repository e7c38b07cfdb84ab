using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the leave group request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class LeaveGroupMessage : TelbetoMessage<LeaveGroupRequest, LeaveGroupResponse>
	{
		public delegate void OnResponse(LeaveGroupMessage leaveGroupMessage);

		public LeaveGroupMessage.OnResponse onResponse;

		public LeaveGroupMessage(string groupName, string groupType) : this(new LeaveGroupRequest(groupName, groupType))
		{
		}

		public LeaveGroupMessage(LeaveGroupRequest req) : base(req)
		{
		}

		public void Send(LeaveGroupMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(LeaveGroupMessage.OnResponse deleg, float timeout)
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
