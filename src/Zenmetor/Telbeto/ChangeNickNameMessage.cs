using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the change nick name request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class ChangeNickNameMessage : TelbetoMessage<ChangeNickNameRequest, ChangeNickNameResponse>
	{
		public delegate void OnResponse(ChangeNickNameMessage changeNickNameMessage);

		public ChangeNickNameMessage.OnResponse onResponse;

		public ChangeNickNameMessage(string currentName, string proposedName) : this(new ChangeNickNameRequest(currentName, proposedName))
		{
		}

		public ChangeNickNameMessage(ChangeNickNameRequest req) : base(req)
		{
		}

		public void Send(ChangeNickNameMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(ChangeNickNameMessage.OnResponse deleg, float timeout)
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
