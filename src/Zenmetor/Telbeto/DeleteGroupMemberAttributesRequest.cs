/*
 * Holds the group name and type, the member ids and the attribute names, so one request covers
 * every listed attribute of every listed member. The full constructor sets all four and clears the
 * inherited passthrough, while the empty constructor leaves them at their defaults.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to delete the named member attributes of the given members of a group.
	/// </summary>
	public class DeleteGroupMemberAttributesRequest : AbstractTelbetoMessage
	{
		public DeleteGroupMemberAttributesRequest(string groupName, string groupType, List<string> playerIds, List<string> attributeNames)
		{
			this.groupName = groupName;
			this.groupType = groupType;
			this.playerIds = playerIds;
			this.attributeNames = attributeNames;
			this.passthrough = null;
		}

		public DeleteGroupMemberAttributesRequest()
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

		public List<string> playerIds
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
			// Both lists are printed through List.ToString, which gives their type names rather
			// than their contents.
			return "DeleteGroupMemberAttributesRequest: " +
				"\n  groupName: " + groupName +
				"\n  groupType: " + groupType +
				"\n  playerIds: " + playerIds +
				"\n  attributeNames: " + attributeNames +
				"\n  passthrough: " + passthrough;
		}
	}
}
