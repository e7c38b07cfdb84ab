using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the delete all group attributes request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class DeleteAllGroupAttributesMessage : TelbetoMessage<DeleteAllGroupAttributesRequest, DeleteAllGroupAttributesResponse>
	{
		public delegate void OnResponse(DeleteAllGroupAttributesMessage deleteAllGroupAttributesMessage);

		public DeleteAllGroupAttributesMessage.OnResponse onResponse;

		public DeleteAllGroupAttributesMessage(string groupName, string groupType) : this(new DeleteAllGroupAttributesRequest(groupName, groupType))
		{
		}

		public DeleteAllGroupAttributesMessage(DeleteAllGroupAttributesRequest req) : base(req)
		{
		}

		public void Send(DeleteAllGroupAttributesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(DeleteAllGroupAttributesMessage.OnResponse deleg, float timeout)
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
