using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the delete group attributes request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class DeleteGroupAttributesMessage : TelbetoMessage<DeleteGroupAttributesRequest, DeleteGroupAttributesResponse>
	{
		public delegate void OnResponse(DeleteGroupAttributesMessage deleteGroupAttributesMessage);

		public DeleteGroupAttributesMessage.OnResponse onResponse;

		public DeleteGroupAttributesMessage(string groupName, string groupType, List<string> attributeNames) : this(new DeleteGroupAttributesRequest(groupName, groupType, attributeNames))
		{
		}

		public DeleteGroupAttributesMessage(DeleteGroupAttributesRequest req) : base(req)
		{
		}

		public void Send(DeleteGroupAttributesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(DeleteGroupAttributesMessage.OnResponse deleg, float timeout)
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
