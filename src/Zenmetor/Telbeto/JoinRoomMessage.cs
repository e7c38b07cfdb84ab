/*
 * Asks to join a named room and calls onResponse when the message completes.
 */
namespace zenmetor.Telbeto
{
	public class JoinRoomMessage : TelbetoMessage<JoinRoomRequest, JoinRoomResponse>
	{
		public delegate void OnResponse(JoinRoomMessage joinRoomMessage);

		public JoinRoomMessage.OnResponse onResponse;

		public JoinRoomMessage(string roomName) : this(new JoinRoomRequest(roomName))
		{
		}

		public JoinRoomMessage(JoinRoomRequest req) : base(req)
		{
		}

		public void Send(JoinRoomMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			// If the request cannot be passed to the client, the failure is reported through the
			// same callback with errorType SEND_ERROR before this call returns.
			base.Send();
		}

		public void Send(JoinRoomMessage.OnResponse deleg, float timeout)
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
			// Rejects only a null roomName.
			return this.request.roomName != null;
		}
	}
}
