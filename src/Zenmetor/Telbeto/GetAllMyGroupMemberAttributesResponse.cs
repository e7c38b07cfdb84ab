/*
 * Holds the sending player's member attributes as a list of PlayerAttribute, with the base status
 * text added by ToString.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response holding this player's member attributes.
	/// </summary>
	public class GetAllMyGroupMemberAttributesResponse : AbstractTelbetoResponseMessage
	{
		public GetAllMyGroupMemberAttributesResponse()
		{
		}

		/// <summary>
		/// Null until set, not an empty list.
		/// </summary>
		public List<PlayerAttribute> attributes
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "GetAllMyGroupMemberAttributesResponse: " +
				"\n  attributes: " + attributes +
				"\n  " + StatusToString();
		}
	}
}
