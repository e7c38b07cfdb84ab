using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the set attributes and unlock request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class SetAttributesAndUnlockMessage : TelbetoMessage<SetAttributesAndUnlockRequest, SetAttributesAndUnlockResponse>
	{
		public delegate void OnResponse(SetAttributesAndUnlockMessage setAttributesAndUnlockMessage);

		public SetAttributesAndUnlockMessage.OnResponse onResponse;

		public SetAttributesAndUnlockMessage(List<PlayerAndAttributes> playerAndAttributes) : this(new SetAttributesAndUnlockRequest(playerAndAttributes))
		{
		}

		public SetAttributesAndUnlockMessage(SetAttributesAndUnlockRequest req) : base(req)
		{
		}

		public void Send(SetAttributesAndUnlockMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(SetAttributesAndUnlockMessage.OnResponse deleg, float timeout)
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
