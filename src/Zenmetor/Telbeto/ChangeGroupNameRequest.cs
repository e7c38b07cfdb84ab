/*
 * Holds the current group name, the group type and the new name. The full constructor sets all
 * three and clears the inherited passthrough, while the empty constructor leaves them unset.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to rename a group the player owns.
	/// </summary>
	public class ChangeGroupNameRequest : AbstractTelbetoMessage
	{
		public ChangeGroupNameRequest(string groupName, string groupType, string newGroupName)
		{
			this.groupName = groupName;
			this.groupType = groupType;
			this.newGroupName = newGroupName;
			this.passthrough = null;
		}

		public ChangeGroupNameRequest()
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

		public string newGroupName
		{
			get;
			set;
		}

		public override string ToString()
		{
			// Writes one field per line, with passthrough last.
			return "ChangeGroupNameRequest: " +
				"\n  groupName: " + groupName +
				"\n  groupType: " + groupType +
				"\n  newGroupName: " + newGroupName +
				"\n  passthrough: " + passthrough;
		}
	}
}
