using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to a claim step of queued items.
	/// </summary>
	public class ClaimQueuedItemsBeginResponse : AbstractTelbetoResponseMessage
	{
		public ClaimQueuedItemsBeginResponse()
		{
		}

		public override string ToString()
		{
			return "ClaimQueuedItemsBeginResponse: " +
				"\n  " + StatusToString();
		}
	}
}
