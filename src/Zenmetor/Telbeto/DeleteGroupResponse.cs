using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to the deletion of a group.
	/// </summary>
	public class DeleteGroupResponse : AbstractTelbetoResponseMessage
	{
		public DeleteGroupResponse()
		{
		}

		public override string ToString()
		{
			return "DeleteGroupResponse: " +
				"\n  " + StatusToString();
		}
	}
}
