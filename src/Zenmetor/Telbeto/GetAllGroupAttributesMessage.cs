using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get all group attributes request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetAllGroupAttributesMessage : TelbetoMessage<GetAllGroupAttributesRequest, GetAllGroupAttributesResponse>
	{
		public delegate void OnResponse(GetAllGroupAttributesMessage getAllGroupAttributesMessage);

		public GetAllGroupAttributesMessage.OnResponse onResponse;

		public GetAllGroupAttributesMessage(string groupName, string groupType) : this(new GetAllGroupAttributesRequest(groupName, groupType))
		{
		}

		public GetAllGroupAttributesMessage(GetAllGroupAttributesRequest req) : base(req)
		{
		}

		public void Send(GetAllGroupAttributesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetAllGroupAttributesMessage.OnResponse deleg, float timeout)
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
