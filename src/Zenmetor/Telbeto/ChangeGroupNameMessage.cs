using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the change group name request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class ChangeGroupNameMessage : TelbetoMessage<ChangeGroupNameRequest, ChangeGroupNameResponse>
	{
		public delegate void OnResponse(ChangeGroupNameMessage changeGroupNameMessage);

		public ChangeGroupNameMessage.OnResponse onResponse;

		public ChangeGroupNameMessage(string groupName, string groupType, string newGroupName) : this(new ChangeGroupNameRequest(groupName, groupType, newGroupName))
		{
		}

		public ChangeGroupNameMessage(ChangeGroupNameRequest req) : base(req)
		{
		}

		public void Send(ChangeGroupNameMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(ChangeGroupNameMessage.OnResponse deleg, float timeout)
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
