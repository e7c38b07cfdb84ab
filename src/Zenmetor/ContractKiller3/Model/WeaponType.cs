/*
 * Weapon categories numbered 0 to 11; None is 0 and the default, and it is separate from Unknown,
 * which is 6.
 */
namespace Zenmetor.ContractKiller3.Model
{
public enum WeaponType
{
	None,
	Assault,
	Sniper,
	Energy,
	Heavy,
	LawRocketLauncher,
	Unknown,
	Infinity,
	CustomSupportDrone,
	Instrument,
	Melee,
	Grenade
}
}
