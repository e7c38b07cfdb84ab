/*
 * Carries the fields of a queue request as settable properties. The full constructor sets them all
 * and clears the inherited passthrough, while the empty constructor leaves every field at its
 * default so the properties can be filled one by one.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to queue items from one escrow account for another, in a queue that holds at most queueMaxWeight.
	/// </summary>
	public class AddQueuedItemsRequest : AbstractTelbetoMessage
	{
		public AddQueuedItemsRequest(EscrowAccount ownerId, EscrowAccount targetId, List<EscrowItem> items, string queueName, int queueMaxWeight)
		{
			this.ownerId = ownerId;
			this.targetId = targetId;
			this.items = items;
			this.queueName = queueName;
			this.queueMaxWeight = queueMaxWeight;
			// Each new request starts with no passthrough value.
			this.passthrough = null;
		}

		public AddQueuedItemsRequest()
		{
		}

		public EscrowAccount ownerId
		{
			get;
			set;
		}

		public EscrowAccount targetId
		{
			get;
			set;
		}

		public List<EscrowItem> items
		{
			get;
			set;
		}

		public string queueName
		{
			get;
			set;
		}

		public int queueMaxWeight
		{
			get;
			set;
		}

		/// <summary>
		/// Lists one field per line. items is joined using List.ToString, which gives the list's
		/// type name rather than its entries.
		/// </summary>
		public override string ToString()
		{
			return "AddQueuedItemsRequest: " +
				"\n  ownerId: " + ownerId +
				"\n  targetId: " + targetId +
				"\n  items: " + items +
				"\n  queueName: " + queueName +
				"\n  queueMaxWeight: " + queueMaxWeight +
				"\n  passthrough: " + passthrough;
		}
	}
}
