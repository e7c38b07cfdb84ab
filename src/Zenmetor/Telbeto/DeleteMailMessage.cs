using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the delete mail request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class DeleteMailMessage : TelbetoMessage<DeleteMailRequest, DeleteMailResponse>
	{
		public delegate void OnResponse(DeleteMailMessage deleteMailMessage);

		public DeleteMailMessage.OnResponse onResponse;

		public DeleteMailMessage(string id) : this(new DeleteMailRequest(id))
		{
		}

		public DeleteMailMessage(DeleteMailRequest req) : base(req)
		{
		}

		public void Send(DeleteMailMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(DeleteMailMessage.OnResponse deleg, float timeout)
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
