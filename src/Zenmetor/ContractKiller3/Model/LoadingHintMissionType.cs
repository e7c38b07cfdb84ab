/*
 * Mission type filter for loading hints; Any is 0 and the default.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public enum LoadingHintMissionType
	{
		Any,
		PVE,
		PVP,
		SPVP,
		Invasion,
		Elite
	}
}
