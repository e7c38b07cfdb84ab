/*
 * Holds the group name and type and the id of the player to receive ownership. The full
 * constructor sets these and clears the inherited passthrough, and the empty constructor leaves
 * them at their defaults.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to hand the ownership of a group to one of its members.
	/// </summary>
	public class ChangeGroupOwnerRequest : AbstractTelbetoMessage
	{
		public ChangeGroupOwnerRequest(string groupName, string groupType, string playerId)
		{
			this.groupName = groupName;
			this.groupType = groupType;
			this.playerId = playerId;
			this.passthrough = null;
		}

		public ChangeGroupOwnerRequest()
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

		public string playerId
		{
			get;
			set;
		}

		public override string ToString()
		{
			// Writes one field per line, with passthrough last.
			return "ChangeGroupOwnerRequest: " +
				"\n  groupName: " + groupName +
				"\n  groupType: " + groupType +
				"\n  playerId: " + playerId +
				"\n  passthrough: " + passthrough;
		}
	}
}
