using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the set leaderboard entries request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class SetLeaderboardEntriesMessage : TelbetoMessage<SetLeaderboardEntriesRequest, SetLeaderboardEntriesResponse>
	{
		public delegate void OnResponse(SetLeaderboardEntriesMessage setLeaderboardEntriesMessage);

		public SetLeaderboardEntriesMessage.OnResponse onResponse;

		public SetLeaderboardEntriesMessage(List<LeaderboardEntry> entries) : this(new SetLeaderboardEntriesRequest(entries))
		{
		}

		public SetLeaderboardEntriesMessage(SetLeaderboardEntriesRequest req) : base(req)
		{
		}

		public void Send(SetLeaderboardEntriesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(SetLeaderboardEntriesMessage.OnResponse deleg, float timeout)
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
