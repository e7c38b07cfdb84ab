using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the delete group request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class DeleteGroupMessage : TelbetoMessage<DeleteGroupRequest, DeleteGroupResponse>
	{
		public delegate void OnResponse(DeleteGroupMessage deleteGroupMessage);

		public DeleteGroupMessage.OnResponse onResponse;

		public DeleteGroupMessage(string groupName, string groupType) : this(new DeleteGroupRequest(groupName, groupType))
		{
		}

		public DeleteGroupMessage(DeleteGroupRequest req) : base(req)
		{
		}

		public void Send(DeleteGroupMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(DeleteGroupMessage.OnResponse deleg, float timeout)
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
