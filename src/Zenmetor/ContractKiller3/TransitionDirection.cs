/*
 * Direction of a transition: forward or backward.
 */
namespace Zenmetor.ContractKiller3
{
	public enum TransitionDirection
	{
		Forward,
		Backward
	}
}
