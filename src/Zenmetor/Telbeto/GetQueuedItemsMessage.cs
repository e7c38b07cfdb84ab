/*
 * Reads queued escrow items for an account from a named queue, using a
 * GetQueuedItemsRequest.Filter value, and reports the result through onResponse.
 */
namespace zenmetor.Telbeto
{
	public class GetQueuedItemsMessage : TelbetoMessage<GetQueuedItemsRequest, GetQueuedItemsResponse>
	{
		public delegate void OnResponse(GetQueuedItemsMessage getQueuedItemsMessage);

		public GetQueuedItemsMessage.OnResponse onResponse;

		public GetQueuedItemsMessage(EscrowAccount accountId, GetQueuedItemsRequest.Filter filter, string queueName) : this(new GetQueuedItemsRequest(accountId, filter, queueName))
		{
		}

		public GetQueuedItemsMessage(GetQueuedItemsRequest req) : base(req)
		{
		}

		public void Send(GetQueuedItemsMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetQueuedItemsMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			base.CompleteRequest();
			// This step is skipped when onResponse is null, so a message sent only through the
			// base Send completes without any callback.
			if (this.onResponse != null)
			{
				this.onResponse(this);
			}
		}

		protected override bool ValidateRequest()
		{
			// The account needs a non-empty ownerId and queueName must be non-null; the filter is
			// not checked.
			return this.request.accountId != null && !string.IsNullOrEmpty(this.request.accountId.ownerId) && this.request.queueName != null;
		}
	}
}
