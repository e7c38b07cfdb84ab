/*
 * Sends a new-session request carrying the client SDK version and s, and calls onResponse when the
 * message completes.
 */
namespace zenmetor.Telbeto
{
	public class NewSessionMessage : TelbetoMessage<NewSessionRequest, NewSessionResponse>
	{
		public delegate void OnResponse(NewSessionMessage newSessionMessage);

		public NewSessionMessage.OnResponse onResponse;

		public NewSessionMessage(string clientSdkVersion, string s) : this(new NewSessionRequest(clientSdkVersion, s))
		{
		}

		public NewSessionMessage(NewSessionRequest req) : base(req)
		{
		}

		public void Send(NewSessionMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			// Uses the 7.5 second default timeout unless it has been changed.
			base.Send();
		}

		public void Send(NewSessionMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			base.CompleteRequest();
			if (this.onResponse != null)
			{
				// The handler receives this message, so it should check succeeded before reading
				// response.
				this.onResponse(this);
			}
		}

		protected override bool ValidateRequest()
		{
			// Both strings must be non-null; either one may be empty.
			return this.request.clientSdkVersion != null && this.request.s != null;
		}
	}
}
