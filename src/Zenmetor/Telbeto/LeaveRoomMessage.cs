/*
 * Asks to leave a named room and calls onResponse when the message completes; it has the same
 * shape as JoinRoomMessage.
 */
namespace zenmetor.Telbeto
{
	public class LeaveRoomMessage : TelbetoMessage<LeaveRoomRequest, LeaveRoomResponse>
	{
		public delegate void OnResponse(LeaveRoomMessage leaveRoomMessage);

		public LeaveRoomMessage.OnResponse onResponse;

		public LeaveRoomMessage(string roomName) : this(new LeaveRoomRequest(roomName))
		{
		}

		public LeaveRoomMessage(LeaveRoomRequest req) : base(req)
		{
		}

		public void Send(LeaveRoomMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(LeaveRoomMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			base.CompleteRequest();
			if (this.onResponse != null)
			{
				// This runs after the base has unregistered the transaction, so calling Resend
				// from the handler registers it again.
				this.onResponse(this);
			}
		}

		protected override bool ValidateRequest()
		{
			// A null roomName fails validation; an empty one is sent.
			return this.request.roomName != null;
		}
	}
}
