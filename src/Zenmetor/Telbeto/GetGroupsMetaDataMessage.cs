using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get groups meta data request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetGroupsMetaDataMessage : TelbetoMessage<GetGroupsMetaDataRequest, GetGroupsMetaDataResponse>
	{
		public delegate void OnResponse(GetGroupsMetaDataMessage getGroupsMetaDataMessage);

		public GetGroupsMetaDataMessage.OnResponse onResponse;

		public GetGroupsMetaDataMessage(List<GroupDescriptor> groups) : this(new GetGroupsMetaDataRequest(groups))
		{
		}

		public GetGroupsMetaDataMessage(GetGroupsMetaDataRequest req) : base(req)
		{
		}

		public void Send(GetGroupsMetaDataMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetGroupsMetaDataMessage.OnResponse deleg, float timeout)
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
