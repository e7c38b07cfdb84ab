using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to the deletion of a group's attributes.
	/// </summary>
	public class DeleteAllGroupAttributesResponse : AbstractTelbetoResponseMessage
	{
		public DeleteAllGroupAttributesResponse()
		{
		}

		public override string ToString()
		{
			return "DeleteAllGroupAttributesResponse: " +
				"\n  " + StatusToString();
		}
	}
}
