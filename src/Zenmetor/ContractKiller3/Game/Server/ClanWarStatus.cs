/*
 * Whether a clan war has started or ended.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public enum ClanWarStatus
	{
		Started,
		Ended
	}
}
