/*
 * Sends a request to add escrow items from an owner account into a named queue for a target
 * account, and reports each completion through onResponse.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	public class AddQueuedItemsMessage : TelbetoMessage<AddQueuedItemsRequest, AddQueuedItemsResponse>
	{
		public delegate void OnResponse(AddQueuedItemsMessage addQueuedItemsMessage);

		public AddQueuedItemsMessage.OnResponse onResponse;

		public AddQueuedItemsMessage(EscrowAccount ownerId, EscrowAccount targetId, List<EscrowItem> items, string queueName, int queueMaxWeight) : this(new AddQueuedItemsRequest(ownerId, targetId, items, queueName, queueMaxWeight))
		{
		}

		public AddQueuedItemsMessage(AddQueuedItemsRequest req) : base(req)
		{
		}

		public void Send(AddQueuedItemsMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(AddQueuedItemsMessage.OnResponse deleg, float timeout)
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
			// Both accounts need a non-empty ownerId, while items and queueName only need to be
			// non-null. An empty list or an empty name passes, and queueMaxWeight is not checked.
			// Failing this completes the message with INVALID_PARAMETERS before anything is sent.
			return this.request.ownerId != null && !string.IsNullOrEmpty(this.request.ownerId.ownerId) && this.request.targetId != null && !string.IsNullOrEmpty(this.request.targetId.ownerId) && this.request.items != null && this.request.queueName != null;
		}
	}
}
