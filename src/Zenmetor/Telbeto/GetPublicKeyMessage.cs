/*
 * Requests a public key by sending the client SDK version, and calls onResponse when the base
 * message completes.
 */
namespace zenmetor.Telbeto
{
	public class GetPublicKeyMessage : TelbetoMessage<GetPublicKeyRequest, GetPublicKeyResponse>
	{
		public delegate void OnResponse(GetPublicKeyMessage getPublicKeyMessage);

		public GetPublicKeyMessage.OnResponse onResponse;

		public GetPublicKeyMessage(string clientSdkVersion) : this(new GetPublicKeyRequest(clientSdkVersion))
		{
		}

		public GetPublicKeyMessage(GetPublicKeyRequest req) : base(req)
		{
		}

		public void Send(GetPublicKeyMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			// Uses the 7.5 second default timeout unless an earlier Send(timeout) has changed it.
			base.Send();
		}

		public void Send(GetPublicKeyMessage.OnResponse deleg, float timeout)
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
			// Only a null version string is rejected.
			return this.request.clientSdkVersion != null;
		}
	}
}
