using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the delete attributes request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class DeleteAttributesMessage : TelbetoMessage<DeleteAttributesRequest, DeleteAttributesResponse>
	{
		public delegate void OnResponse(DeleteAttributesMessage deleteAttributesMessage);

		public DeleteAttributesMessage.OnResponse onResponse;

		public DeleteAttributesMessage(string playerId, List<string> attributeNames) : this(new DeleteAttributesRequest(playerId, attributeNames))
		{
		}

		public DeleteAttributesMessage(DeleteAttributesRequest req) : base(req)
		{
		}

		public void Send(DeleteAttributesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(DeleteAttributesMessage.OnResponse deleg, float timeout)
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
