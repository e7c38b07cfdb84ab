/*
 * Sends the commit step of a queued-item claim for an escrow account's listed item ids, then
 * passes itself to onResponse once the message completes.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	public class ClaimQueuedItemsCommitMessage : TelbetoMessage<ClaimQueuedItemsCommitRequest, ClaimQueuedItemsCommitResponse>
	{
		public delegate void OnResponse(ClaimQueuedItemsCommitMessage claimQueuedItemsCommitMessage);

		public ClaimQueuedItemsCommitMessage.OnResponse onResponse;

		public ClaimQueuedItemsCommitMessage(EscrowAccount accountId, List<string> itemIds) : this(new ClaimQueuedItemsCommitRequest(accountId, itemIds))
		{
		}

		public ClaimQueuedItemsCommitMessage(ClaimQueuedItemsCommitRequest req) : base(req)
		{
		}

		public void Send(ClaimQueuedItemsCommitMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(ClaimQueuedItemsCommitMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			// The base unregisters the transaction first. Because the message is already complete
			// by then, a reply that arrives later is ignored.
			base.CompleteRequest();
			if (this.onResponse != null)
			{
				this.onResponse(this);
			}
		}

		protected override bool ValidateRequest()
		{
			// The rule matches the begin step: the account must be non-null with a non-empty
			// ownerId, and the item list must be non-null.
			return this.request.accountId != null && !string.IsNullOrEmpty(this.request.accountId.ownerId) && this.request.itemIds != null;
		}
	}
}
