using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get groups attributes by id request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetGroupsAttributesByIdMessage : TelbetoMessage<GetGroupsAttributesByIdRequest, GetGroupsAttributesByIdResponse>
	{
		public delegate void OnResponse(GetGroupsAttributesByIdMessage getGroupsAttributesByIdMessage);

		public GetGroupsAttributesByIdMessage.OnResponse onResponse;

		public GetGroupsAttributesByIdMessage(List<string> groupIds, List<string> attributeNames) : this(new GetGroupsAttributesByIdRequest(groupIds, attributeNames))
		{
		}

		public GetGroupsAttributesByIdMessage(GetGroupsAttributesByIdRequest req) : base(req)
		{
		}

		public void Send(GetGroupsAttributesByIdMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetGroupsAttributesByIdMessage.OnResponse deleg, float timeout)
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
