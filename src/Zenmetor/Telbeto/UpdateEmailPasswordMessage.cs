using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the update email password request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class UpdateEmailPasswordMessage : TelbetoMessage<UpdateEmailPasswordRequest, UpdateEmailPasswordResponse>
	{
		public delegate void OnResponse(UpdateEmailPasswordMessage updateEmailPasswordMessage);

		public UpdateEmailPasswordMessage.OnResponse onResponse;

		public UpdateEmailPasswordMessage(string email, string oldPassword, string newPassword, string gameId) : this(new UpdateEmailPasswordRequest(email, oldPassword, newPassword, gameId))
		{
		}

		public UpdateEmailPasswordMessage(UpdateEmailPasswordRequest req) : base(req)
		{
		}

		public void Send(UpdateEmailPasswordMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(UpdateEmailPasswordMessage.OnResponse deleg, float timeout)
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
