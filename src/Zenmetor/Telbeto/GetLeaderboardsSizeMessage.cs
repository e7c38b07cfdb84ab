using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get leaderboards size request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetLeaderboardsSizeMessage : TelbetoMessage<GetLeaderboardsSizeRequest, GetLeaderboardsSizeResponse>
	{
		public delegate void OnResponse(GetLeaderboardsSizeMessage getLeaderboardsSizeMessage);

		public GetLeaderboardsSizeMessage.OnResponse onResponse;

		public GetLeaderboardsSizeMessage(List<string> leaderboardNames) : this(new GetLeaderboardsSizeRequest(leaderboardNames))
		{
		}

		public GetLeaderboardsSizeMessage(GetLeaderboardsSizeRequest req) : base(req)
		{
		}

		public void Send(GetLeaderboardsSizeMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetLeaderboardsSizeMessage.OnResponse deleg, float timeout)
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
