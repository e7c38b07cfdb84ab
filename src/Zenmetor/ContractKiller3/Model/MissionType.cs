/*
 * Mission categories as lowercase members numbered 0 to 8; an unset value reads as story.
 */
namespace Zenmetor.ContractKiller3.Model
{
public enum MissionType
{
	story,
	boss,
	open,
	challenge,
	normal,
	pvp,
	trial,
	endless,
	sync_pvp
}
}
