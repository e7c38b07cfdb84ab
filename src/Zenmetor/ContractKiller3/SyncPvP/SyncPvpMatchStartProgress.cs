/*
 * Progress update: a message and whether cancelling is allowed at that point.
 */
namespace Zenmetor.ContractKiller3.SyncPvP;

public struct SyncPvpMatchStartProgress
{
	public string message;

	public bool canCancel;
}
