using Zenmetor.Actor;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player's death stops his shooting; the player controller and the objective take it
	/// from there (the death message, the failed mission).
	/// </summary>
	public class PlayerDestructionBehaviour : DestructionBehaviour
	{
		protected override void Destructed(DestructibleActor actor, IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			var shooter = actor as ICharacterShooting;
			if (shooter != null && shooter.shootingBehaviour != null)
				shooter.shootingBehaviour.isShooting = false;
		}
	}
}
