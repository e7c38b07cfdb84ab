using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get players online request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetPlayersOnlineMessage : TelbetoMessage<GetPlayersOnlineRequest, GetPlayersOnlineResponse>
	{
		public delegate void OnResponse(GetPlayersOnlineMessage getPlayersOnlineMessage);

		public GetPlayersOnlineMessage.OnResponse onResponse;

		public GetPlayersOnlineMessage(List<string> playerIds) : this(new GetPlayersOnlineRequest(playerIds))
		{
		}

		public GetPlayersOnlineMessage(GetPlayersOnlineRequest req) : base(req)
		{
		}

		public void Send(GetPlayersOnlineMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetPlayersOnlineMessage.OnResponse deleg, float timeout)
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
