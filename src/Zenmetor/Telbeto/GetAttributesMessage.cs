using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get attributes request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetAttributesMessage : TelbetoMessage<GetAttributesRequest, GetAttributesResponse>
	{
		public delegate void OnResponse(GetAttributesMessage getAttributesMessage);

		public GetAttributesMessage.OnResponse onResponse;

		public GetAttributesMessage(string playerId, List<string> attributeNames) : this(new GetAttributesRequest(playerId, attributeNames))
		{
		}

		public GetAttributesMessage(GetAttributesRequest req) : base(req)
		{
		}

		public void Send(GetAttributesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetAttributesMessage.OnResponse deleg, float timeout)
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
