using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the set attributes for players request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class SetAttributesForPlayersMessage : TelbetoMessage<SetAttributesForPlayersRequest, SetAttributesForPlayersResponse>
	{
		public delegate void OnResponse(SetAttributesForPlayersMessage setAttributesForPlayersMessage);

		public SetAttributesForPlayersMessage.OnResponse onResponse;

		public SetAttributesForPlayersMessage(List<PlayerAndAttributes> playerAndAttributes) : this(new SetAttributesForPlayersRequest(playerAndAttributes))
		{
		}

		public SetAttributesForPlayersMessage(SetAttributesForPlayersRequest req) : base(req)
		{
		}

		public void Send(SetAttributesForPlayersMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(SetAttributesForPlayersMessage.OnResponse deleg, float timeout)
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
