using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the set matchmaking scores request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class SetMatchmakingScoresMessage : TelbetoMessage<SetMatchmakingScoresRequest, SetMatchmakingScoresResponse>
	{
		public delegate void OnResponse(SetMatchmakingScoresMessage setMatchmakingScoresMessage);

		public SetMatchmakingScoresMessage.OnResponse onResponse;

		public SetMatchmakingScoresMessage(List<MatchmakingScore> matchmakingScores) : this(new SetMatchmakingScoresRequest(matchmakingScores))
		{
		}

		public SetMatchmakingScoresMessage(SetMatchmakingScoresRequest req) : base(req)
		{
		}

		public void Send(SetMatchmakingScoresMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(SetMatchmakingScoresMessage.OnResponse deleg, float timeout)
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
