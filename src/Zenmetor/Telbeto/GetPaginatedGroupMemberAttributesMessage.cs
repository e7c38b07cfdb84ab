/*
 * Builds a paged member-attribute request for one group and sends it through the base
 * TelbetoMessage. After the base completes it, the message hands itself to onResponse, so one
 * object carries both the request and the outcome.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get paginated group member attributes request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetPaginatedGroupMemberAttributesMessage : TelbetoMessage<GetPaginatedGroupMemberAttributesRequest, GetPaginatedGroupMemberAttributesResponse>
	{
		public delegate void OnResponse(GetPaginatedGroupMemberAttributesMessage getPaginatedGroupMemberAttributesMessage);

		public GetPaginatedGroupMemberAttributesMessage.OnResponse onResponse;

		public GetPaginatedGroupMemberAttributesMessage(string groupName, string groupType, List<string> attributeNames, int pageNumber, int pageSize) : this(new GetPaginatedGroupMemberAttributesRequest(groupName, groupType, attributeNames, pageNumber, pageSize))
		{
		}

		public GetPaginatedGroupMemberAttributesMessage(GetPaginatedGroupMemberAttributesRequest req) : base(req)
		{
		}

		public void Send(GetPaginatedGroupMemberAttributesMessage.OnResponse deleg)
		{
			// Set before sending; calling Send again on the same object swaps in the new callback.
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetPaginatedGroupMemberAttributesMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			// Base completion runs first, then the callback, which may be null.
			base.CompleteRequest();
			if (this.onResponse != null)
			{
				this.onResponse(this);
			}
		}
	}
}
