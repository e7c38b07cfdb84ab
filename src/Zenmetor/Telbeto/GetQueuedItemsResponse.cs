/*
 * Holds the queued EscrowItem entries a reply carries, null until set, plus the base status text
 * that ToString adds.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response holding the queued items.
	/// </summary>
	public class GetQueuedItemsResponse : AbstractTelbetoResponseMessage
	{
		public GetQueuedItemsResponse()
		{
		}

		public List<EscrowItem> items
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "GetQueuedItemsResponse: " +
				"\n  items: " + items +
				"\n  " + StatusToString();
		}
	}
}
