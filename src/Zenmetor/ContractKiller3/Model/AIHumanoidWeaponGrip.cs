/*
 * Weapon grips a humanoid can hold, passed to IHumanoidModel Init and ReInit.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public enum AIHumanoidWeaponGrip
	{
		AssaultRifle,
		Pistol,
		Minigun,
		Melee
	}
}
