/*
 * Builds a request that names source leaderboard entries by owner and a target entry, and sends it
 * through the base TelbetoMessage. It calls onResponse with itself after the base completes it.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the set leaderboard entry as accumulation request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class SetLeaderboardEntryAsAccumulationMessage : TelbetoMessage<SetLeaderboardEntryAsAccumulationRequest, SetLeaderboardEntryAsAccumulationResponse>
	{
		public delegate void OnResponse(SetLeaderboardEntryAsAccumulationMessage setLeaderboardEntryAsAccumulationMessage);

		public SetLeaderboardEntryAsAccumulationMessage.OnResponse onResponse;

		public SetLeaderboardEntryAsAccumulationMessage(string sourceLeaderboardName, List<string> sourceOwnerIds, string targetLeaderboardName, string targetOwnerId) : this(new SetLeaderboardEntryAsAccumulationRequest(sourceLeaderboardName, sourceOwnerIds, targetLeaderboardName, targetOwnerId))
		{
		}

		public SetLeaderboardEntryAsAccumulationMessage(SetLeaderboardEntryAsAccumulationRequest req) : base(req)
		{
		}

		public void Send(SetLeaderboardEntryAsAccumulationMessage.OnResponse deleg)
		{
			// Stored before base.Send so that completion finds it; a later Send call overwrites
			// it.
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(SetLeaderboardEntryAsAccumulationMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			// The base finishes first, and the callback is skipped when it is null.
			base.CompleteRequest();
			if (this.onResponse != null)
			{
				this.onResponse(this);
			}
		}
	}
}
