using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the set leaderboard entry request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class SetLeaderboardEntryMessage : TelbetoMessage<SetLeaderboardEntryRequest, SetLeaderboardEntryResponse>
	{
		public delegate void OnResponse(SetLeaderboardEntryMessage setLeaderboardEntryMessage);

		public SetLeaderboardEntryMessage.OnResponse onResponse;

		public SetLeaderboardEntryMessage(LeaderboardEntry entry) : this(new SetLeaderboardEntryRequest(entry))
		{
		}

		public SetLeaderboardEntryMessage(SetLeaderboardEntryRequest req) : base(req)
		{
		}

		public void Send(SetLeaderboardEntryMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(SetLeaderboardEntryMessage.OnResponse deleg, float timeout)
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
