using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to the approval of a join request.
	/// </summary>
	public class ApproveJoinGroupRequestResponse : AbstractTelbetoResponseMessage
	{
		public ApproveJoinGroupRequestResponse()
		{
		}

		public override string ToString()
		{
			return "ApproveJoinGroupRequestResponse: " +
				"\n  " + StatusToString();
		}
	}
}
