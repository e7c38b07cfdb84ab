/*
 * Uses the damage description's turrets_damage value as the damage taken.
 */
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	public class MechanicalDestructible : Destructible.Destructible
	{
		protected override float GetActualDamage(DamageDescription damage)
		{
			return damage.turrets_damage;
		}
	}
}
