using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the set group attributes request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class SetGroupAttributesMessage : TelbetoMessage<SetGroupAttributesRequest, SetGroupAttributesResponse>
	{
		public delegate void OnResponse(SetGroupAttributesMessage setGroupAttributesMessage);

		public SetGroupAttributesMessage.OnResponse onResponse;

		public SetGroupAttributesMessage(string groupName, string groupType, List<GroupAttribute> attributes) : this(new SetGroupAttributesRequest(groupName, groupType, attributes))
		{
		}

		public SetGroupAttributesMessage(SetGroupAttributesRequest req) : base(req)
		{
		}

		public void Send(SetGroupAttributesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(SetGroupAttributesMessage.OnResponse deleg, float timeout)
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
