using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the delete join group request request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class DeleteJoinGroupRequestMessage : TelbetoMessage<DeleteJoinGroupRequestRequest, DeleteJoinGroupRequestResponse>
	{
		public delegate void OnResponse(DeleteJoinGroupRequestMessage deleteJoinGroupRequestMessage);

		public DeleteJoinGroupRequestMessage.OnResponse onResponse;

		public DeleteJoinGroupRequestMessage(string requestId) : this(new DeleteJoinGroupRequestRequest(requestId))
		{
		}

		public DeleteJoinGroupRequestMessage(DeleteJoinGroupRequestRequest req) : base(req)
		{
		}

		public void Send(DeleteJoinGroupRequestMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(DeleteJoinGroupRequestMessage.OnResponse deleg, float timeout)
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
