/*
 * Names a group, by name and type, for the server to delete. RawSocketConnection writes it as its
 * class name plus its public properties in JSON, so renaming the class or a property changes what
 * is sent.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to delete a group.
	/// </summary>
	public class DeleteGroupRequest : AbstractTelbetoMessage
	{
		public DeleteGroupRequest(string groupName, string groupType)
		{
			this.groupName = groupName;
			this.groupType = groupType;
			this.passthrough = null;
		}

		/// <summary>
		/// Leaves both names null, for code that creates the object first and sets properties
		/// afterwards.
		/// </summary>
		public DeleteGroupRequest()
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
			return "DeleteGroupRequest: " +
				"\n  groupName: " + groupName +
				"\n  groupType: " + groupType +
				"\n  passthrough: " + passthrough;
		}
	}
}
