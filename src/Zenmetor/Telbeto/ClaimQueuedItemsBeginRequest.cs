using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to start claiming queued items; they stay held until the claim is committed or rolled back.
	/// </summary>
	public class ClaimQueuedItemsBeginRequest : AbstractTelbetoMessage
	{
		public ClaimQueuedItemsBeginRequest(EscrowAccount accountId, List<string> itemIds)
		{
			this.accountId = accountId;
			this.itemIds = itemIds;
			this.passthrough = null;
		}

		public ClaimQueuedItemsBeginRequest()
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
			return "ClaimQueuedItemsBeginRequest: " +
				"\n  accountId: " + accountId +
				"\n  itemIds: " + itemIds +
				"\n  passthrough: " + passthrough;
		}
	}
}
