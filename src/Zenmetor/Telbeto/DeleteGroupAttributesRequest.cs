/*
 * Holds the group name and type and the names of the attributes to delete. The full constructor
 * sets all three and clears the inherited passthrough, while the empty constructor leaves every
 * field at its default.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to delete the named attributes of a group.
	/// </summary>
	public class DeleteGroupAttributesRequest : AbstractTelbetoMessage
	{
		public DeleteGroupAttributesRequest(string groupName, string groupType, List<string> attributeNames)
		{
			this.groupName = groupName;
			this.groupType = groupType;
			this.attributeNames = attributeNames;
			this.passthrough = null;
		}

		public DeleteGroupAttributesRequest()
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

		public List<string> attributeNames
		{
			get;
			set;
		}

		public override string ToString()
		{
			// attributeNames is printed through List.ToString, which gives the list's type name,
			// not the names.
			return "DeleteGroupAttributesRequest: " +
				"\n  groupName: " + groupName +
				"\n  groupType: " + groupType +
				"\n  attributeNames: " + attributeNames +
				"\n  passthrough: " + passthrough;
		}
	}
}
