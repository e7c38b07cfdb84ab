/*
 * Gameplay effect kinds; the last four are Mult variants of the four bonus effects listed before
 * them.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public enum GameplayEffectType
	{
		OneTimeHealthChange,
		PermanentHealthChange,
		TimeDecrease,
		DroneRestriction,
		BonusTotalHP,
		BonusWeaponDamage,
		BetterMedkit,
		BetterDrone,
		MultForBonusTotalHP,
		MultForBonusWeaponDamage,
		MultForBetterMedkit,
		MultForBetterDrone
	}
}
