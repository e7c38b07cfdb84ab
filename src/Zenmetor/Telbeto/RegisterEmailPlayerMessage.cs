using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the register email player request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class RegisterEmailPlayerMessage : TelbetoMessage<RegisterEmailPlayerRequest, RegisterEmailPlayerResponse>
	{
		public delegate void OnResponse(RegisterEmailPlayerMessage registerEmailPlayerMessage);

		public RegisterEmailPlayerMessage.OnResponse onResponse;

		public RegisterEmailPlayerMessage(string loginId, string email, string password, string gameId) : this(new RegisterEmailPlayerRequest(loginId, email, password, gameId))
		{
		}

		public RegisterEmailPlayerMessage(RegisterEmailPlayerRequest req) : base(req)
		{
		}

		public void Send(RegisterEmailPlayerMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(RegisterEmailPlayerMessage.OnResponse deleg, float timeout)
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
