using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the delete join group invite request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class DeleteJoinGroupInviteMessage : TelbetoMessage<DeleteJoinGroupInviteRequest, DeleteJoinGroupInviteResponse>
	{
		public delegate void OnResponse(DeleteJoinGroupInviteMessage deleteJoinGroupInviteMessage);

		public DeleteJoinGroupInviteMessage.OnResponse onResponse;

		public DeleteJoinGroupInviteMessage(string invitiationId) : this(new DeleteJoinGroupInviteRequest(invitiationId))
		{
		}

		public DeleteJoinGroupInviteMessage(DeleteJoinGroupInviteRequest req) : base(req)
		{
		}

		public void Send(DeleteJoinGroupInviteMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(DeleteJoinGroupInviteMessage.OnResponse deleg, float timeout)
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
