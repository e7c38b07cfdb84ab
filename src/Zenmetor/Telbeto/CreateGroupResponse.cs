using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to a group creation; only the status tells whether the group was made.
	/// </summary>
	public class CreateGroupResponse : AbstractTelbetoResponseMessage
	{
		public CreateGroupResponse()
		{
		}

		public override string ToString()
		{
			return "CreateGroupResponse: " +
				"\n  " + StatusToString();
		}
	}
}
