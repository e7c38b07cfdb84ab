/*
 * Posts a text message to a named room and calls onResponse on completion.
 */
namespace zenmetor.Telbeto
{
	public class SendRoomMessageMessage : TelbetoMessage<SendRoomMessageRequest, SendRoomMessageResponse>
	{
		public delegate void OnResponse(SendRoomMessageMessage sendRoomMessageMessage);

		public SendRoomMessageMessage.OnResponse onResponse;

		public SendRoomMessageMessage(string room, string message) : this(new SendRoomMessageRequest(room, message))
		{
		}

		public SendRoomMessageMessage(SendRoomMessageRequest req) : base(req)
		{
		}

		public void Send(SendRoomMessageMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(SendRoomMessageMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			// A zero timeout means no timer is armed, so if no reply ever arrives the callback
			// fires only after Cancel.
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
			// The room and the message must be non-null; empty strings pass.
			return this.request.room != null && this.request.message != null;
		}
	}
}
