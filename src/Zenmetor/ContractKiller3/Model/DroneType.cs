/*
 * Drone kinds; none is 0 and therefore the default.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public enum DroneType
	{
		none,
		drone_minigun,
		drone_rocket,
		drone_kamikaze
	}
}
