using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to the removal of a join request.
	/// </summary>
	public class DeleteJoinGroupRequestResponse : AbstractTelbetoResponseMessage
	{
		public DeleteJoinGroupRequestResponse()
		{
		}

		public override string ToString()
		{
			return "DeleteJoinGroupRequestResponse: " +
				"\n  " + StatusToString();
		}
	}
}
