using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the set attributes request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class SetAttributesMessage : TelbetoMessage<SetAttributesRequest, SetAttributesResponse>
	{
		public delegate void OnResponse(SetAttributesMessage setAttributesMessage);

		public SetAttributesMessage.OnResponse onResponse;

		public SetAttributesMessage(string playerId, List<PlayerAttribute> attributes) : this(new SetAttributesRequest(playerId, attributes))
		{
		}

		public SetAttributesMessage(SetAttributesRequest req) : base(req)
		{
		}

		public void Send(SetAttributesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(SetAttributesMessage.OnResponse deleg, float timeout)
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
