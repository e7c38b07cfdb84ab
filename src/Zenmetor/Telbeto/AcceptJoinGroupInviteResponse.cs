using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to accepting a group invitation.
	/// </summary>
	public class AcceptJoinGroupInviteResponse : AbstractTelbetoResponseMessage
	{
		public AcceptJoinGroupInviteResponse()
		{
		}

		public override string ToString()
		{
			return "AcceptJoinGroupInviteResponse: " +
				"\n  " + StatusToString();
		}
	}
}
