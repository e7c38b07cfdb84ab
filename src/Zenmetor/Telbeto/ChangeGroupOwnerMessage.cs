using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the change group owner request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class ChangeGroupOwnerMessage : TelbetoMessage<ChangeGroupOwnerRequest, ChangeGroupOwnerResponse>
	{
		public delegate void OnResponse(ChangeGroupOwnerMessage changeGroupOwnerMessage);

		public ChangeGroupOwnerMessage.OnResponse onResponse;

		public ChangeGroupOwnerMessage(string groupName, string groupType, string playerId) : this(new ChangeGroupOwnerRequest(groupName, groupType, playerId))
		{
		}

		public ChangeGroupOwnerMessage(ChangeGroupOwnerRequest req) : base(req)
		{
		}

		public void Send(ChangeGroupOwnerMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(ChangeGroupOwnerMessage.OnResponse deleg, float timeout)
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
