using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to a group attribute change.
	/// </summary>
	public class ApplyDeltaToGroupAttributeResponse : AbstractTelbetoResponseMessage
	{
		public ApplyDeltaToGroupAttributeResponse()
		{
		}

		public override string ToString()
		{
			return "ApplyDeltaToGroupAttributeResponse: " +
				"\n  " + StatusToString();
		}
	}
}
