/*
 * Mission result kinds; None is 0 and the default value.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public enum CVAMissionResultType
	{
		None,
		Fail,
		Success,
		mission_all_complete,
		mission_fail_all,
		pvp_win,
		pvp_lose
	}
}
