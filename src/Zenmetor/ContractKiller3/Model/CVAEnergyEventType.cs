/*
 * Energy event kinds; None is 0 and the default value.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public enum CVAEnergyEventType
	{
		None,
		FullLost,
		EveryTime,
		energy_full,
		energy_empty
	}
}
