using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get attributes for players request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetAttributesForPlayersMessage : TelbetoMessage<GetAttributesForPlayersRequest, GetAttributesForPlayersResponse>
	{
		public delegate void OnResponse(GetAttributesForPlayersMessage getAttributesForPlayersMessage);

		public GetAttributesForPlayersMessage.OnResponse onResponse;

		public GetAttributesForPlayersMessage(List<string> playerIds, List<string> attributeNames) : this(new GetAttributesForPlayersRequest(playerIds, attributeNames))
		{
		}

		public GetAttributesForPlayersMessage(GetAttributesForPlayersRequest req) : base(req)
		{
		}

		public void Send(GetAttributesForPlayersMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetAttributesForPlayersMessage.OnResponse deleg, float timeout)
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
