using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to the removal of a group invitation.
	/// </summary>
	public class DeleteJoinGroupInviteResponse : AbstractTelbetoResponseMessage
	{
		public DeleteJoinGroupInviteResponse()
		{
		}

		public override string ToString()
		{
			return "DeleteJoinGroupInviteResponse: " +
				"\n  " + StatusToString();
		}
	}
}
