/*
 * Mission distance filter for loading hints; Any is 0 and the default.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public enum LoadingHintMissionDistanceType
	{
		Any,
		Assault,
		Sniper
	}
}
