namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Marks items that belong to the clan's inventory rather than the player's.
	/// </summary>
	public interface IClanItem
	{
	}
}
