namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// An item that the player's Inventory holds.
	/// </summary>
	public interface IInventoryItem
	{
	}
}
