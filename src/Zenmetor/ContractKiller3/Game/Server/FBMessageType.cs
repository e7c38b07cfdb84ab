/*
 * Kinds of Facebook message: an invite or a gift.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public enum FBMessageType
	{
		Invite,
		Gift
	}
}
