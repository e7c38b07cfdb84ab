/*
 * Holds the settings for creating a group and renders them as text; the two full constructors fill
 * the properties, while the empty one leaves every property at its default.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to create a group of a type, with its first attributes, open or by request only, and what happens to it when its owner leaves.
	/// </summary>
	public class CreateGroupRequest : AbstractTelbetoMessage
	{
		/// <summary>
		/// What the server does with the group when its owner leaves it.
		/// </summary>
		public enum OwnerAbandonBehaviour
		{
		}

		/// <summary>
		/// Leaves uniqueInvitesOnly and uniqueJoinRequestsOnly at false, their default; use the
		/// longer overload to set them.
		/// </summary>
		public CreateGroupRequest(string groupName, string groupType, List<GroupAttribute> attributes, bool isGroupOpen, CreateGroupRequest.OwnerAbandonBehaviour ownerAbandonBehaviour)
		{
			this.groupName = groupName;
			this.groupType = groupType;
			this.attributes = attributes;
			this.isGroupOpen = isGroupOpen;
			this.ownerAbandonBehaviour = ownerAbandonBehaviour;
			// Both full constructors clear passthrough, so a request built with them starts
			// without one.
			this.passthrough = null;
		}

		public CreateGroupRequest(string groupName, string groupType, List<GroupAttribute> attributes, bool isGroupOpen, CreateGroupRequest.OwnerAbandonBehaviour ownerAbandonBehaviour, bool uniqueInvitesOnly, bool uniqueJoinRequestsOnly)
		{
			this.groupName = groupName;
			this.groupType = groupType;
			this.attributes = attributes;
			this.isGroupOpen = isGroupOpen;
			this.ownerAbandonBehaviour = ownerAbandonBehaviour;
			this.uniqueInvitesOnly = uniqueInvitesOnly;
			this.uniqueJoinRequestsOnly = uniqueJoinRequestsOnly;
			this.passthrough = null;
		}

		/// <summary>
		/// Every string and list stays null, both flags stay false, and ownerAbandonBehaviour holds
		/// the enum's zero value.
		/// </summary>
		public CreateGroupRequest()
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

		public List<GroupAttribute> attributes
		{
			get;
			set;
		}

		public bool isGroupOpen
		{
			get;
			set;
		}

		public CreateGroupRequest.OwnerAbandonBehaviour ownerAbandonBehaviour
		{
			get;
			set;
		}

		public bool uniqueInvitesOnly
		{
			get;
			set;
		}

		public bool uniqueJoinRequestsOnly
		{
			get;
			set;
		}

		/// <summary>
		/// attributes prints as the List type name rather than its items, because List&lt;T&gt;
		/// does not override ToString; null strings add nothing to the text.
		/// </summary>
		public override string ToString()
		{
			return "CreateGroupRequest: " +
				"\n  groupName: " + groupName +
				"\n  groupType: " + groupType +
				"\n  attributes: " + attributes +
				"\n  isGroupOpen: " + isGroupOpen +
				"\n  ownerAbandonBehaviour: " + ownerAbandonBehaviour +
				"\n  uniqueInvitesOnly: " + uniqueInvitesOnly +
				"\n  uniqueJoinRequestsOnly: " + uniqueJoinRequestsOnly +
				"\n  passthrough: " + passthrough;
		}
	}
}
