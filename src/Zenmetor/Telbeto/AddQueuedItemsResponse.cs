/*
 * Adds no fields of its own. ToString shows only the status text built by the base class's
 * StatusToString.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to queueing items.
	/// </summary>
	public class AddQueuedItemsResponse : AbstractTelbetoResponseMessage
	{
		public AddQueuedItemsResponse()
		{
		}

		public override string ToString()
		{
			return "AddQueuedItemsResponse: " +
				"\n  " + StatusToString();
		}
	}
}
