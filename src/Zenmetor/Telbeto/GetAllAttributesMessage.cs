using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get all attributes request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetAllAttributesMessage : TelbetoMessage<GetAllAttributesRequest, GetAllAttributesResponse>
	{
		public delegate void OnResponse(GetAllAttributesMessage getAllAttributesMessage);

		public GetAllAttributesMessage.OnResponse onResponse;

		public GetAllAttributesMessage(string playerId) : this(new GetAllAttributesRequest(playerId))
		{
		}

		public GetAllAttributesMessage(GetAllAttributesRequest req) : base(req)
		{
		}

		public void Send(GetAllAttributesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetAllAttributesMessage.OnResponse deleg, float timeout)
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
