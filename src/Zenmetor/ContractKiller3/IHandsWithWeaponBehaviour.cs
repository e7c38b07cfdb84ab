namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A first-person behaviour that shows one combined model of hands and weapon (sync PvP),
	/// shown and hidden by its HUD state.
	/// </summary>
	public interface IHandsWithWeaponBehaviour
	{
		void OnHUDStateChanged(HUDState state);
	}
}
