/*
 * Sends a request to apply a delta to one attribute of a group, which is identified by name and
 * type, and calls onResponse when the base message completes.
 */
namespace zenmetor.Telbeto
{
	public class ApplyDeltaToGroupAttributeMessage : TelbetoMessage<ApplyDeltaToGroupAttributeRequest, ApplyDeltaToGroupAttributeResponse>
	{
		public delegate void OnResponse(ApplyDeltaToGroupAttributeMessage applyDeltaToGroupAttributeMessage);

		public ApplyDeltaToGroupAttributeMessage.OnResponse onResponse;

		public ApplyDeltaToGroupAttributeMessage(string groupName, string groupType, string attributeName, long delta) : this(new ApplyDeltaToGroupAttributeRequest(groupName, groupType, attributeName, delta))
		{
		}

		public ApplyDeltaToGroupAttributeMessage(ApplyDeltaToGroupAttributeRequest req) : base(req)
		{
		}

		public void Send(ApplyDeltaToGroupAttributeMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(ApplyDeltaToGroupAttributeMessage.OnResponse deleg, float timeout)
		{
			// The timeout is stored in the base, so a later Resend keeps this value rather than
			// the 7.5 second default.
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
			// All three strings must be non-null; empty strings and a delta of zero are sent as
			// they are.
			return this.request.groupName != null && this.request.groupType != null && this.request.attributeName != null;
		}
	}
}
