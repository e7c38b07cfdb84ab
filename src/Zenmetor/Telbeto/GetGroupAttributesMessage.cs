using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get group attributes request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetGroupAttributesMessage : TelbetoMessage<GetGroupAttributesRequest, GetGroupAttributesResponse>
	{
		public delegate void OnResponse(GetGroupAttributesMessage getGroupAttributesMessage);

		public GetGroupAttributesMessage.OnResponse onResponse;

		public GetGroupAttributesMessage(string groupName, string groupType, List<string> attributeNames) : this(new GetGroupAttributesRequest(groupName, groupType, attributeNames))
		{
		}

		public GetGroupAttributesMessage(GetGroupAttributesRequest req) : base(req)
		{
		}

		public void Send(GetGroupAttributesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetGroupAttributesMessage.OnResponse deleg, float timeout)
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
