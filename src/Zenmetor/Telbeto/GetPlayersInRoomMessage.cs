/*
 * Requests the players in a named room and calls onResponse on completion.
 */
namespace zenmetor.Telbeto
{
	public class GetPlayersInRoomMessage : TelbetoMessage<GetPlayersInRoomRequest, GetPlayersInRoomResponse>
	{
		public delegate void OnResponse(GetPlayersInRoomMessage getPlayersInRoomMessage);

		public GetPlayersInRoomMessage.OnResponse onResponse;

		public GetPlayersInRoomMessage(string roomName) : this(new GetPlayersInRoomRequest(roomName))
		{
		}

		public GetPlayersInRoomMessage(GetPlayersInRoomRequest req) : base(req)
		{
		}

		public void Send(GetPlayersInRoomMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetPlayersInRoomMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			base.CompleteRequest();
			if (this.onResponse != null)
			{
				// The handler receives this message, so it reads succeeded, failed and response
				// from it.
				this.onResponse(this);
			}
		}

		protected override bool ValidateRequest()
		{
			// A null roomName completes the message at once with INVALID_PARAMETERS and
			// FIX_AND_RESEND; an empty name is sent.
			return this.request.roomName != null;
		}
	}
}
