/*
 * Holds the group name and type to check. The constructor sets both and clears the inherited
 * passthrough; the empty constructor leaves them unset.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to check whether a group name is free.
	/// </summary>
	public class CheckGroupNameRequest : AbstractTelbetoMessage
	{
		public CheckGroupNameRequest(string groupName, string groupType)
		{
			this.groupName = groupName;
			this.groupType = groupType;
			this.passthrough = null;
		}

		public CheckGroupNameRequest()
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
			return "CheckGroupNameRequest: " +
				"\n  groupName: " + groupName +
				"\n  groupType: " + groupType +
				"\n  passthrough: " + passthrough;
		}
	}
}
