using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to the deletion of member attributes.
	/// </summary>
	public class DeleteGroupMemberAttributesResponse : AbstractTelbetoResponseMessage
	{
		public DeleteGroupMemberAttributesResponse()
		{
		}

		public override string ToString()
		{
			return "DeleteGroupMemberAttributesResponse: " +
				"\n  " + StatusToString();
		}
	}
}
