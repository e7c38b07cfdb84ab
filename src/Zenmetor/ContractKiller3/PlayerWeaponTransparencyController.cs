namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The see-through fade of the player's weapon model, added by PlayerWeapon once its materials
	/// are set up.
	/// </summary>
	public class PlayerWeaponTransparencyController : TransparencyController
	{
	}
}
