/*
 * Drone model states; Sleep is 0 and so the default, while Dead is -1.
 */
using System;

namespace Zenmetor.ContractKiller3.Drone
{
	[Serializable]
	public enum DroneModelStates
	{
		Sleep,
		Idle,
		ShootingWeak,
		ShootingHard,
		Dead = -1
	}
}
