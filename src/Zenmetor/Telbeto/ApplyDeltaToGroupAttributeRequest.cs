/*
 * Holds the group name and type, the attribute name and a signed delta. The full constructor fills
 * these fields and clears the inherited passthrough, and the empty constructor leaves them at
 * their defaults.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to add delta to a numeric attribute of a group.
	/// </summary>
	public class ApplyDeltaToGroupAttributeRequest : AbstractTelbetoMessage
	{
		public ApplyDeltaToGroupAttributeRequest(string groupName, string groupType, string attributeName, long delta)
		{
			this.groupName = groupName;
			this.groupType = groupType;
			this.attributeName = attributeName;
			this.delta = delta;
			this.passthrough = null;
		}

		public ApplyDeltaToGroupAttributeRequest()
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

		public string attributeName
		{
			get;
			set;
		}

		/// <summary>
		/// Stored as a signed long, so a negative value is sent as-is and applies as a decrease.
		/// </summary>
		public long delta
		{
			get;
			set;
		}

		/// <summary>
		/// Writes each field on its own line, followed by passthrough.
		/// </summary>
		public override string ToString()
		{
			return "ApplyDeltaToGroupAttributeRequest: " +
				"\n  groupName: " + groupName +
				"\n  groupType: " + groupType +
				"\n  attributeName: " + attributeName +
				"\n  delta: " + delta +
				"\n  passthrough: " + passthrough;
		}
	}
}
