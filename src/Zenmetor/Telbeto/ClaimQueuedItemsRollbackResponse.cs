using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to a claim step of queued items.
	/// </summary>
	public class ClaimQueuedItemsRollbackResponse : AbstractTelbetoResponseMessage
	{
		public ClaimQueuedItemsRollbackResponse()
		{
		}

		public override string ToString()
		{
			return "ClaimQueuedItemsRollbackResponse: " +
				"\n  " + StatusToString();
		}
	}
}
