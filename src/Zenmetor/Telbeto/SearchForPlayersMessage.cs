using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the search for players request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class SearchForPlayersMessage : TelbetoMessage<SearchForPlayersRequest, SearchForPlayersResponse>
	{
		public delegate void OnResponse(SearchForPlayersMessage searchForPlayersMessage);

		public SearchForPlayersMessage.OnResponse onResponse;

		public SearchForPlayersMessage(PlayerCredentialType playerCredentialType, List<string> identifiers, int maxPlayersToReturn) : this(new SearchForPlayersRequest(playerCredentialType, identifiers, maxPlayersToReturn))
		{
		}

		public SearchForPlayersMessage(SearchForPlayersRequest req) : base(req)
		{
		}

		public void Send(SearchForPlayersMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(SearchForPlayersMessage.OnResponse deleg, float timeout)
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
