/*
 * Kinds of event: PvP, PvP bracket, clan wars season, and global PvP.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public enum EventType
	{
		PVPEvent,
		PVPBracketEvent,
		ClanWarsSeasonEvent,
		PVPGlobalEvent
	}
}
