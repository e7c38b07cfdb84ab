using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the check nick name request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class CheckNickNameMessage : TelbetoMessage<CheckNickNameRequest, CheckNickNameResponse>
	{
		public delegate void OnResponse(CheckNickNameMessage checkNickNameMessage);

		public CheckNickNameMessage.OnResponse onResponse;

		public CheckNickNameMessage(string nickName, string gameId) : this(new CheckNickNameRequest(nickName, gameId))
		{
		}

		public CheckNickNameMessage(CheckNickNameRequest req) : base(req)
		{
		}

		public void Send(CheckNickNameMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(CheckNickNameMessage.OnResponse deleg, float timeout)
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
