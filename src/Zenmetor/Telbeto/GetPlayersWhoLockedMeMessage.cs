using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get players who locked me request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetPlayersWhoLockedMeMessage : TelbetoMessage<GetPlayersWhoLockedMeRequest, GetPlayersWhoLockedMeResponse>
	{
		public delegate void OnResponse(GetPlayersWhoLockedMeMessage getPlayersWhoLockedMeMessage);

		public GetPlayersWhoLockedMeMessage.OnResponse onResponse;

		public GetPlayersWhoLockedMeMessage(int maxResultsToReturn, int firstResult, List<string> attributeNames) : this(new GetPlayersWhoLockedMeRequest(maxResultsToReturn, firstResult, attributeNames))
		{
		}

		public GetPlayersWhoLockedMeMessage(GetPlayersWhoLockedMeRequest req) : base(req)
		{
		}

		public void Send(GetPlayersWhoLockedMeMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetPlayersWhoLockedMeMessage.OnResponse deleg, float timeout)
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
