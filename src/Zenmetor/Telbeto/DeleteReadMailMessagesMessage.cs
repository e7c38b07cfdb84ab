using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the delete read mail messages request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class DeleteReadMailMessagesMessage : TelbetoMessage<DeleteReadMailMessagesRequest, DeleteReadMailMessagesResponse>
	{
		public delegate void OnResponse(DeleteReadMailMessagesMessage deleteReadMailMessagesMessage);

		public DeleteReadMailMessagesMessage.OnResponse onResponse;

		public DeleteReadMailMessagesMessage(string recipientPlayerId, List<string> tags) : this(new DeleteReadMailMessagesRequest(recipientPlayerId, tags))
		{
		}

		public DeleteReadMailMessagesMessage(DeleteReadMailMessagesRequest req) : base(req)
		{
		}

		public void Send(DeleteReadMailMessagesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(DeleteReadMailMessagesMessage.OnResponse deleg, float timeout)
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
