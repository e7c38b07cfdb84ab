/*
 * Sends the begin step of a queued-item claim for an escrow account and a list of item ids. The
 * Commit and Rollback messages take the same arguments and apply the same checks.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	public class ClaimQueuedItemsBeginMessage : TelbetoMessage<ClaimQueuedItemsBeginRequest, ClaimQueuedItemsBeginResponse>
	{
		public delegate void OnResponse(ClaimQueuedItemsBeginMessage claimQueuedItemsBeginMessage);

		public ClaimQueuedItemsBeginMessage.OnResponse onResponse;

		public ClaimQueuedItemsBeginMessage(EscrowAccount accountId, List<string> itemIds) : this(new ClaimQueuedItemsBeginRequest(accountId, itemIds))
		{
		}

		public ClaimQueuedItemsBeginMessage(ClaimQueuedItemsBeginRequest req) : base(req)
		{
		}

		public void Send(ClaimQueuedItemsBeginMessage.OnResponse deleg)
		{
			// This replaces any earlier delegate, so only the last one passed is called on
			// completion.
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(ClaimQueuedItemsBeginMessage.OnResponse deleg, float timeout)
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
			// accountId must carry a non-empty ownerId; an empty itemIds list still passes.
			return this.request.accountId != null && !string.IsNullOrEmpty(this.request.accountId.ownerId) && this.request.itemIds != null;
		}
	}
}
