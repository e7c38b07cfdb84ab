using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the search for groups request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class SearchForGroupsMessage : TelbetoMessage<SearchForGroupsRequest, SearchForGroupsResponse>
	{
		public delegate void OnResponse(SearchForGroupsMessage searchForGroupsMessage);

		public SearchForGroupsMessage.OnResponse onResponse;

		public SearchForGroupsMessage(SearchForGroupsRequest.SearchType searchType, string searchString, string groupType, int pageSize, int pageIndex) : this(new SearchForGroupsRequest(searchType, searchString, groupType, pageSize, pageIndex))
		{
		}

		public SearchForGroupsMessage(SearchForGroupsRequest req) : base(req)
		{
		}

		public void Send(SearchForGroupsMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(SearchForGroupsMessage.OnResponse deleg, float timeout)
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
