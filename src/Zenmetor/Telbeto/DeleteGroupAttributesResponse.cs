using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to the deletion of group attributes.
	/// </summary>
	public class DeleteGroupAttributesResponse : AbstractTelbetoResponseMessage
	{
		public DeleteGroupAttributesResponse()
		{
		}

		public override string ToString()
		{
			return "DeleteGroupAttributesResponse: " +
				"\n  " + StatusToString();
		}
	}
}
