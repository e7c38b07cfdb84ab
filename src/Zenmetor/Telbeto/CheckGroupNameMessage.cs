using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the check group name request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class CheckGroupNameMessage : TelbetoMessage<CheckGroupNameRequest, CheckGroupNameResponse>
	{
		public delegate void OnResponse(CheckGroupNameMessage checkGroupNameMessage);

		public CheckGroupNameMessage.OnResponse onResponse;

		public CheckGroupNameMessage(string groupName, string groupType) : this(new CheckGroupNameRequest(groupName, groupType))
		{
		}

		public CheckGroupNameMessage(CheckGroupNameRequest req) : base(req)
		{
		}

		public void Send(CheckGroupNameMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(CheckGroupNameMessage.OnResponse deleg, float timeout)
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
