namespace Zenmetor.ContractKiller3.PlayerStateProperty
{
	/// <summary>
	/// Marks a player state in which the player may switch weapons.
	/// </summary>
	public interface IAbleToSwitchWeapon
	{
	}
}
