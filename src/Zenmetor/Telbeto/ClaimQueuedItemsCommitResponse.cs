using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to a claim step of queued items.
	/// </summary>
	public class ClaimQueuedItemsCommitResponse : AbstractTelbetoResponseMessage
	{
		public ClaimQueuedItemsCommitResponse()
		{
		}

		public override string ToString()
		{
			return "ClaimQueuedItemsCommitResponse: " +
				"\n  " + StatusToString();
		}
	}
}
