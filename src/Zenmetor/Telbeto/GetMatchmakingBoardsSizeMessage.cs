using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get matchmaking boards size request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetMatchmakingBoardsSizeMessage : TelbetoMessage<GetMatchmakingBoardsSizeRequest, GetMatchmakingBoardsSizeResponse>
	{
		public delegate void OnResponse(GetMatchmakingBoardsSizeMessage getMatchmakingBoardsSizeMessage);

		public GetMatchmakingBoardsSizeMessage.OnResponse onResponse;

		public GetMatchmakingBoardsSizeMessage(List<string> matchmakingIds, PresenceType type) : this(new GetMatchmakingBoardsSizeRequest(matchmakingIds, type))
		{
		}

		public GetMatchmakingBoardsSizeMessage(GetMatchmakingBoardsSizeRequest req) : base(req)
		{
		}

		public void Send(GetMatchmakingBoardsSizeMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetMatchmakingBoardsSizeMessage.OnResponse deleg, float timeout)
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
