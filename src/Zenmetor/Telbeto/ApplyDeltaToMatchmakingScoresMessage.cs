using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the apply delta to matchmaking scores request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class ApplyDeltaToMatchmakingScoresMessage : TelbetoMessage<ApplyDeltaToMatchmakingScoresRequest, ApplyDeltaToMatchmakingScoresResponse>
	{
		public delegate void OnResponse(ApplyDeltaToMatchmakingScoresMessage applyDeltaToMatchmakingScoresMessage);

		public ApplyDeltaToMatchmakingScoresMessage.OnResponse onResponse;

		public ApplyDeltaToMatchmakingScoresMessage(List<MatchmakingScoreDelta> matchmakingScores) : this(new ApplyDeltaToMatchmakingScoresRequest(matchmakingScores))
		{
		}

		public ApplyDeltaToMatchmakingScoresMessage(ApplyDeltaToMatchmakingScoresRequest req) : base(req)
		{
		}

		public void Send(ApplyDeltaToMatchmakingScoresMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(ApplyDeltaToMatchmakingScoresMessage.OnResponse deleg, float timeout)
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
