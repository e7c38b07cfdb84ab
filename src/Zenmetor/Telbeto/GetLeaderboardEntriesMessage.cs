using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get leaderboard entries request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetLeaderboardEntriesMessage : TelbetoMessage<GetLeaderboardEntriesRequest, GetLeaderboardEntriesResponse>
	{
		public delegate void OnResponse(GetLeaderboardEntriesMessage getLeaderboardEntriesMessage);

		public GetLeaderboardEntriesMessage.OnResponse onResponse;

		public GetLeaderboardEntriesMessage(string leaderboardName, List<string> ownerIds, EntityType type) : this(new GetLeaderboardEntriesRequest(leaderboardName, ownerIds, type))
		{
		}

		public GetLeaderboardEntriesMessage(GetLeaderboardEntriesRequest req) : base(req)
		{
		}

		public void Send(GetLeaderboardEntriesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetLeaderboardEntriesMessage.OnResponse deleg, float timeout)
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
