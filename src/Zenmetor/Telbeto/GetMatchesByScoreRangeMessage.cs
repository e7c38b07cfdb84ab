using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get matches by score range request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetMatchesByScoreRangeMessage : TelbetoMessage<GetMatchesByScoreRangeRequest, GetMatchesByScoreRangeResponse>
	{
		public delegate void OnResponse(GetMatchesByScoreRangeMessage getMatchesByScoreRangeMessage);

		public GetMatchesByScoreRangeMessage.OnResponse onResponse;

		public GetMatchesByScoreRangeMessage(string matchmakingId, PresenceType presenceType, string playerId, long minScore, long maxScore, int numMatches) : this(new GetMatchesByScoreRangeRequest(matchmakingId, presenceType, playerId, minScore, maxScore, numMatches))
		{
		}

		public GetMatchesByScoreRangeMessage(GetMatchesByScoreRangeRequest req) : base(req)
		{
		}

		public void Send(GetMatchesByScoreRangeMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetMatchesByScoreRangeMessage.OnResponse deleg, float timeout)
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
