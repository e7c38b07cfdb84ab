/*
 * Holds the account and the item ids of the claim to commit. The full constructor sets both and
 * clears the inherited passthrough, while the empty constructor leaves them at their defaults.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to complete a claim of queued items.
	/// </summary>
	public class ClaimQueuedItemsCommitRequest : AbstractTelbetoMessage
	{
		public ClaimQueuedItemsCommitRequest(EscrowAccount accountId, List<string> itemIds)
		{
			this.accountId = accountId;
			this.itemIds = itemIds;
			this.passthrough = null;
		}

		public ClaimQueuedItemsCommitRequest()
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
			// itemIds prints through List.ToString, which gives the list's type name rather than
			// the ids themselves.
			return "ClaimQueuedItemsCommitRequest: " +
				"\n  accountId: " + accountId +
				"\n  itemIds: " + itemIds +
				"\n  passthrough: " + passthrough;
		}
	}
}
