/*
 * Builds a score-range leaderboard request from its arguments or takes a ready-made one. It sends
 * the request through the base TelbetoMessage, with or without a timeout, and passes itself to
 * onResponse when the base completes it.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get leaderboard entries by score range request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetLeaderboardEntriesByScoreRangeMessage : TelbetoMessage<GetLeaderboardEntriesByScoreRangeRequest, GetLeaderboardEntriesByScoreRangeResponse>
	{
		public delegate void OnResponse(GetLeaderboardEntriesByScoreRangeMessage getLeaderboardEntriesByScoreRangeMessage);

		public GetLeaderboardEntriesByScoreRangeMessage.OnResponse onResponse;

		public GetLeaderboardEntriesByScoreRangeMessage(string leaderboardName, long minScore, long maxScore, int page, int pageSize, EntityType type, LeaderboardSortingOrder sortOrder) : this(new GetLeaderboardEntriesByScoreRangeRequest(leaderboardName, minScore, maxScore, page, pageSize, type, sortOrder))
		{
		}

		/// <summary>
		/// Without sortOrder, the request's own six-argument constructor decides the sort.
		/// </summary>
		public GetLeaderboardEntriesByScoreRangeMessage(string leaderboardName, long minScore, long maxScore, int page, int pageSize, EntityType type) : this(new GetLeaderboardEntriesByScoreRangeRequest(leaderboardName, minScore, maxScore, page, pageSize, type))
		{
		}

		public GetLeaderboardEntriesByScoreRangeMessage(GetLeaderboardEntriesByScoreRangeRequest req) : base(req)
		{
		}

		public void Send(GetLeaderboardEntriesByScoreRangeMessage.OnResponse deleg)
		{
			// Stored before base.Send, so the callback is in place whenever completion comes. A
			// second Send replaces the earlier callback.
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetLeaderboardEntriesByScoreRangeMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			// The base runs first, so the callback sees the message after the base has finished
			// with it. A null callback is skipped.
			base.CompleteRequest();
			if (this.onResponse != null)
			{
				this.onResponse(this);
			}
		}
	}
}
