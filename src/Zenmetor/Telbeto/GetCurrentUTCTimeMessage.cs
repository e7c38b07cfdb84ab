/*
 * Requests the current UTC time with a request that takes no parameters, and calls onResponse with
 * the completed message.
 */
namespace zenmetor.Telbeto
{
	public class GetCurrentUTCTimeMessage : TelbetoMessage<GetCurrentUTCTimeRequest, GetCurrentUTCTimeResponse>
	{
		public delegate void OnResponse(GetCurrentUTCTimeMessage getCurrentUTCTimeMessage);

		public GetCurrentUTCTimeMessage.OnResponse onResponse;

		public GetCurrentUTCTimeMessage() : this(new GetCurrentUTCTimeRequest())
		{
		}

		public GetCurrentUTCTimeMessage(GetCurrentUTCTimeRequest req) : base(req)
		{
		}

		public void Send(GetCurrentUTCTimeMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			// Times out after 7.5 seconds by default; the callback then sees failed set and
			// errorType TIMEOUT.
			base.Send();
		}

		public void Send(GetCurrentUTCTimeMessage.OnResponse deleg, float timeout)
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
			// There are no parameters to check, so validation cannot fail.
			return true;
		}
	}
}
