using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the delete all attributes request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class DeleteAllAttributesMessage : TelbetoMessage<DeleteAllAttributesRequest, DeleteAllAttributesResponse>
	{
		public delegate void OnResponse(DeleteAllAttributesMessage deleteAllAttributesMessage);

		public DeleteAllAttributesMessage.OnResponse onResponse;

		public DeleteAllAttributesMessage(string playerId) : this(new DeleteAllAttributesRequest(playerId))
		{
		}

		public DeleteAllAttributesMessage(DeleteAllAttributesRequest req) : base(req)
		{
		}

		public void Send(DeleteAllAttributesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(DeleteAllAttributesMessage.OnResponse deleg, float timeout)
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
