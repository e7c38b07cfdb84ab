/*
 * Sends a request that marks players inactive on the listed matchmaking ids. Each Send overload
 * stores the caller's delegate, and the CompleteRequest override later reads it, so the latest
 * delegate stored is the one run.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the set matchmaking players inactive request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class SetMatchmakingPlayersInactiveMessage : TelbetoMessage<SetMatchmakingPlayersInactiveRequest, SetMatchmakingPlayersInactiveResponse>
	{
		public delegate void OnResponse(SetMatchmakingPlayersInactiveMessage setMatchmakingPlayersInactiveMessage);

		public SetMatchmakingPlayersInactiveMessage.OnResponse onResponse;

		public SetMatchmakingPlayersInactiveMessage(List<string> listMatchmakingIds, List<PlayerAndTTL> listPlayersAndTTLs) : this(new SetMatchmakingPlayersInactiveRequest(listMatchmakingIds, listPlayersAndTTLs))
		{
		}

		public SetMatchmakingPlayersInactiveMessage(SetMatchmakingPlayersInactiveRequest req) : base(req)
		{
		}

		public void Send(SetMatchmakingPlayersInactiveMessage.OnResponse deleg)
		{
			// The delegate is set before base.Send, so a completion that happens during that call
			// still finds it.
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(SetMatchmakingPlayersInactiveMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			base.CompleteRequest();
			// Stays null when the message went out through a base Send overload that takes no
			// delegate.
			if (this.onResponse != null)
			{
				this.onResponse(this);
			}
		}
	}
}
