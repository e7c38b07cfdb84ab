/*
 * Notified when an amount of an item is added to the clan inventory, together with its source.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
	public interface IClanInventoryListener
	{
		void OnClanItemAdded(string id, long amount, EventSource eventSource);
	}
}
