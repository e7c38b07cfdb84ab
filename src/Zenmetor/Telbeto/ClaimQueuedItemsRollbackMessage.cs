/*
 * Sends the rollback step of a queued-item claim, carrying the account and item ids, and reports
 * completion through onResponse.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	public class ClaimQueuedItemsRollbackMessage : TelbetoMessage<ClaimQueuedItemsRollbackRequest, ClaimQueuedItemsRollbackResponse>
	{
		public delegate void OnResponse(ClaimQueuedItemsRollbackMessage claimQueuedItemsRollbackMessage);

		public ClaimQueuedItemsRollbackMessage.OnResponse onResponse;

		public ClaimQueuedItemsRollbackMessage(EscrowAccount accountId, List<string> itemIds) : this(new ClaimQueuedItemsRollbackRequest(accountId, itemIds))
		{
		}

		public ClaimQueuedItemsRollbackMessage(ClaimQueuedItemsRollbackRequest req) : base(req)
		{
		}

		public void Send(ClaimQueuedItemsRollbackMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(ClaimQueuedItemsRollbackMessage.OnResponse deleg, float timeout)
		{
			// A timeout of 0 disables the base timer, so the callback then fires only on a reply,
			// on Cancel or on a send failure.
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
			// Rejects a null account, a null or empty ownerId, or a null item list.
			return this.request.accountId != null && !string.IsNullOrEmpty(this.request.accountId.ownerId) && this.request.itemIds != null;
		}
	}
}
