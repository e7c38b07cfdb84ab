/*
 * Result of updating a clan war: no error, clan not found, or a sync needed.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public enum UpdateClanWarStatus
	{
		NO_ERROR,
		CANNOT_FIND_CLAN,
		NEED_SYNC_LEADERBOARDS,
		NEED_SYNC_SLOTS
	}
}
