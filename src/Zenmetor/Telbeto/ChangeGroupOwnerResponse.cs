using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to a change of group owner.
	/// </summary>
	public class ChangeGroupOwnerResponse : AbstractTelbetoResponseMessage
	{
		public ChangeGroupOwnerResponse()
		{
		}

		public override string ToString()
		{
			return "ChangeGroupOwnerResponse: " +
				"\n  " + StatusToString();
		}
	}
}
