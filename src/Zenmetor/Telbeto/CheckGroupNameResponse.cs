using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to a group name check; the status tells whether the name is free.
	/// </summary>
	public class CheckGroupNameResponse : AbstractTelbetoResponseMessage
	{
		public CheckGroupNameResponse()
		{
		}

		public override string ToString()
		{
			return "CheckGroupNameResponse: " +
				"\n  " + StatusToString();
		}
	}
}
