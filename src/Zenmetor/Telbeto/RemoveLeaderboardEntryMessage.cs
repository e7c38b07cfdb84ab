using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the remove leaderboard entry request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class RemoveLeaderboardEntryMessage : TelbetoMessage<RemoveLeaderboardEntryRequest, RemoveLeaderboardEntryResponse>
	{
		public delegate void OnResponse(RemoveLeaderboardEntryMessage removeLeaderboardEntryMessage);

		public RemoveLeaderboardEntryMessage.OnResponse onResponse;

		public RemoveLeaderboardEntryMessage(string leaderboardName, string ownerId) : this(new RemoveLeaderboardEntryRequest(leaderboardName, ownerId))
		{
		}

		public RemoveLeaderboardEntryMessage(RemoveLeaderboardEntryRequest req) : base(req)
		{
		}

		public void Send(RemoveLeaderboardEntryMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(RemoveLeaderboardEntryMessage.OnResponse deleg, float timeout)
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
