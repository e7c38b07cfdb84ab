/*
 * Holds the group name and type and the attribute names to delete. No player ids are carried,
 * since the deletion applies to every member. The full constructor sets the fields and clears the
 * inherited passthrough, and the empty constructor leaves them unset.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to delete the named member attributes of every member of a group.
	/// </summary>
	public class DeleteGroupMemberAttributesForAllMembersRequest : AbstractTelbetoMessage
	{
		public DeleteGroupMemberAttributesForAllMembersRequest(string groupName, string groupType, List<string> attributeNames)
		{
			this.groupName = groupName;
			this.groupType = groupType;
			this.attributeNames = attributeNames;
			this.passthrough = null;
		}

		public DeleteGroupMemberAttributesForAllMembersRequest()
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
			// attributeNames is printed through List.ToString, so the output shows the list's type
			// name rather than the names it holds.
			return "DeleteGroupMemberAttributesForAllMembersRequest: " +
				"\n  groupName: " + groupName +
				"\n  groupType: " + groupType +
				"\n  attributeNames: " + attributeNames +
				"\n  passthrough: " + passthrough;
		}
	}
}
