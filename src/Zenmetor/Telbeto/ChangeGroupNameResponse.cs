using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to a group rename.
	/// </summary>
	public class ChangeGroupNameResponse : AbstractTelbetoResponseMessage
	{
		public ChangeGroupNameResponse()
		{
		}

		public override string ToString()
		{
			return "ChangeGroupNameResponse: " +
				"\n  " + StatusToString();
		}
	}
}
