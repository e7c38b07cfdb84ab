namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Marks a screen where the player buys things; ScreensManager notes switches into and out of
	/// such screens.
	/// </summary>
	public interface IPurchaisingScreen
	{
	}
}
