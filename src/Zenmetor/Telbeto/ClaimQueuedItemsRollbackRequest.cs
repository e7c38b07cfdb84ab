/*
 * Holds the account and the item ids whose claim is to be undone. The full constructor sets both
 * and clears the inherited passthrough, and the empty constructor leaves both fields unset.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to give back queued items whose claim was begun.
	/// </summary>
	public class ClaimQueuedItemsRollbackRequest : AbstractTelbetoMessage
	{
		public ClaimQueuedItemsRollbackRequest(EscrowAccount accountId, List<string> itemIds)
		{
			this.accountId = accountId;
			this.itemIds = itemIds;
			this.passthrough = null;
		}

		public ClaimQueuedItemsRollbackRequest()
		{
		}

		public EscrowAccount accountId
		{
			get;
			set;
		}

		public List<string> itemIds
		{
			get;
			set;
		}

		public override string ToString()
		{
			// itemIds is printed through List.ToString, which shows the list's type name, not the
			// ids.
			return "ClaimQueuedItemsRollbackRequest: " +
				"\n  accountId: " + accountId +
				"\n  itemIds: " + itemIds +
				"\n  passthrough: " + passthrough;
		}
	}
}
