/*
 * Requests the list of joined rooms, taking no arguments, and calls onResponse when the base
 * message completes.
 */
namespace zenmetor.Telbeto
{
	public class GetJoinedRoomsMessage : TelbetoMessage<GetJoinedRoomsRequest, GetJoinedRoomsResponse>
	{
		public delegate void OnResponse(GetJoinedRoomsMessage getJoinedRoomsMessage);

		public GetJoinedRoomsMessage.OnResponse onResponse;

		public GetJoinedRoomsMessage() : this(new GetJoinedRoomsRequest())
		{
		}

		public GetJoinedRoomsMessage(GetJoinedRoomsRequest req) : base(req)
		{
		}

		public void Send(GetJoinedRoomsMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			// Calling this again while a reply is pending only re-arms the timer; the request is
			// not sent a second time.
			base.Send();
		}

		public void Send(GetJoinedRoomsMessage.OnResponse deleg, float timeout)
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
			// There are no fields to check, so this always passes.
			return true;
		}
	}
}
