/*
 * Holds the name and type of the group whose attributes are to be deleted. The full constructor
 * sets both and clears the inherited passthrough, and the empty constructor leaves them unset.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to delete every attribute of a group.
	/// </summary>
	public class DeleteAllGroupAttributesRequest : AbstractTelbetoMessage
	{
		public DeleteAllGroupAttributesRequest(string groupName, string groupType)
		{
			this.groupName = groupName;
			this.groupType = groupType;
			this.passthrough = null;
		}

		public DeleteAllGroupAttributesRequest()
		{
		}

		public string groupName
		{
			get;
			set;
		}

		public string groupType
		{
			get;
			set;
		}

		public override string ToString()
		{
			// Writes one field per line, with passthrough last.
			return "DeleteAllGroupAttributesRequest: " +
				"\n  groupName: " + groupName +
				"\n  groupType: " + groupType +
				"\n  passthrough: " + passthrough;
		}
	}
}
