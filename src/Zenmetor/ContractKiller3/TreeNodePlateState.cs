/*
 * State of a tree node plate: locked, available, or earned.
 */
namespace Zenmetor.ContractKiller3
{
	public enum TreeNodePlateState
	{
		LOCKED,
		AVAILABLE,
		EARNED
	}
}
