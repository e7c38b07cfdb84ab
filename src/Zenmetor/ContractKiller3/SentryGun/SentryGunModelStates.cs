/*
 * Sentry gun states: Sleep is 0 and the default, Idle is 1 and Shoot is 2, while Dead is set apart
 * at -1.
 */
namespace Zenmetor.ContractKiller3.SentryGun;

public enum SentryGunModelStates
{
	Sleep,
	Idle,
	Shoot,
	Dead = -1
}
