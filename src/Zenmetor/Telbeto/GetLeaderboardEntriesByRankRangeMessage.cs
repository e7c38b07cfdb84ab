using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get leaderboard entries by rank range request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetLeaderboardEntriesByRankRangeMessage : TelbetoMessage<GetLeaderboardEntriesByRankRangeRequest, GetLeaderboardEntriesByRankRangeResponse>
	{
		public delegate void OnResponse(GetLeaderboardEntriesByRankRangeMessage getLeaderboardEntriesByRankRangeMessage);

		public GetLeaderboardEntriesByRankRangeMessage.OnResponse onResponse;

		public GetLeaderboardEntriesByRankRangeMessage(string leaderboardName, long minRank, long maxRank, EntityType type) : this(new GetLeaderboardEntriesByRankRangeRequest(leaderboardName, minRank, maxRank, type))
		{
		}

		public GetLeaderboardEntriesByRankRangeMessage(GetLeaderboardEntriesByRankRangeRequest req) : base(req)
		{
		}

		public void Send(GetLeaderboardEntriesByRankRangeMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetLeaderboardEntriesByRankRangeMessage.OnResponse deleg, float timeout)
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
