using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the set matchmaking players active request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class SetMatchmakingPlayersActiveMessage : TelbetoMessage<SetMatchmakingPlayersActiveRequest, SetMatchmakingPlayersActiveResponse>
	{
		public delegate void OnResponse(SetMatchmakingPlayersActiveMessage setMatchmakingPlayersActiveMessage);

		public SetMatchmakingPlayersActiveMessage.OnResponse onResponse;

		public SetMatchmakingPlayersActiveMessage(List<string> listMatchmakingIds, List<string> playerIds) : this(new SetMatchmakingPlayersActiveRequest(listMatchmakingIds, playerIds))
		{
		}

		public SetMatchmakingPlayersActiveMessage(SetMatchmakingPlayersActiveRequest req) : base(req)
		{
		}

		public void Send(SetMatchmakingPlayersActiveMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(SetMatchmakingPlayersActiveMessage.OnResponse deleg, float timeout)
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
