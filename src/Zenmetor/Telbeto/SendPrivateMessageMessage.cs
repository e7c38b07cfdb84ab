/*
 * Sends a private text message to a recipient and calls onResponse on completion.
 */
namespace zenmetor.Telbeto
{
	public class SendPrivateMessageMessage : TelbetoMessage<SendPrivateMessageRequest, SendPrivateMessageResponse>
	{
		public delegate void OnResponse(SendPrivateMessageMessage sendPrivateMessageMessage);

		public SendPrivateMessageMessage.OnResponse onResponse;

		public SendPrivateMessageMessage(string to, string message) : this(new SendPrivateMessageRequest(to, message))
		{
		}

		public SendPrivateMessageMessage(SendPrivateMessageRequest req) : base(req)
		{
		}

		public void Send(SendPrivateMessageMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			// Calling this again on the same instance after completion resends the request with
			// the same transaction id.
			base.Send();
		}

		public void Send(SendPrivateMessageMessage.OnResponse deleg, float timeout)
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

		protected override bool ValidateRequest()
		{
			// The recipient and the text must both be non-null; an empty message is allowed.
			return this.request.to != null && this.request.message != null;
		}
	}
}
