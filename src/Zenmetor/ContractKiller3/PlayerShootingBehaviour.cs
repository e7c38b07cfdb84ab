namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player's trigger: the weapon fires where the player aims (the look of his aiming
	/// behaviour), as the character's shooting does.
	/// </summary>
	public class PlayerShootingBehaviour : CharacterShootingBehaviour
	{
	}
}
