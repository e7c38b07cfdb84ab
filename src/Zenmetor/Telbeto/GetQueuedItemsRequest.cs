using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request for the items queued for an escrow account.
	/// </summary>
	public class GetQueuedItemsRequest : AbstractTelbetoMessage
	{
		/// <summary>
		/// Which of the queued items to return.
		/// </summary>
		public enum Filter
		{
		}

		public GetQueuedItemsRequest(EscrowAccount accountId, GetQueuedItemsRequest.Filter filter, string queueName)
		{
			this.accountId = accountId;
			this.filter = filter;
			this.queueName = queueName;
			this.passthrough = null;
		}

		public GetQueuedItemsRequest()
		{
		}

		public EscrowAccount accountId
		{
			get;
			set;
		}

		public GetQueuedItemsRequest.Filter filter
		{
			get;
			set;
		}

		public string queueName
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "GetQueuedItemsRequest: " +
				"\n  accountId: " + accountId +
				"\n  filter: " + filter +
				"\n  queueName: " + queueName +
				"\n  passthrough: " + passthrough;
		}
	}
}
