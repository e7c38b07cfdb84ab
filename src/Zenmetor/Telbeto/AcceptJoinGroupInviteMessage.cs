/*
 * Sends an accept-join-group-invite request built from an invitation id and a maximum group size.
 * It calls onResponse each time the base TelbetoMessage completes it, whether by a reply, a
 * timeout, a cancel or a failed send.
 */
namespace zenmetor.Telbeto
{
	public class AcceptJoinGroupInviteMessage : TelbetoMessage<AcceptJoinGroupInviteRequest, AcceptJoinGroupInviteResponse>
	{
		public delegate void OnResponse(AcceptJoinGroupInviteMessage acceptJoinGroupInviteMessage);

		public AcceptJoinGroupInviteMessage.OnResponse onResponse;

		public AcceptJoinGroupInviteMessage(string invitiationId, int maxGroupSize) : this(new AcceptJoinGroupInviteRequest(invitiationId, maxGroupSize))
		{
		}

		public AcceptJoinGroupInviteMessage(AcceptJoinGroupInviteRequest req) : base(req)
		{
		}

		public void Send(AcceptJoinGroupInviteMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(AcceptJoinGroupInviteMessage.OnResponse deleg, float timeout)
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
			// Only a null invitiationId is rejected; an empty id passes, and any maxGroupSize
			// passes, including zero or a negative value.
			return this.request.invitiationId != null;
		}
	}
}
