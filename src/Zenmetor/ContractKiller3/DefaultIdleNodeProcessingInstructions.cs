/*
 * Supplies idle actions: one empty action and simple actions numbered 1 to 4, built as new objects
 * on each call.
 */
using Zenmetor.ContractKiller3.AI.Humanoid;

namespace Zenmetor.ContractKiller3
{
	public class DefaultIdleNodeProcessingInstructions : IIdleNodeProcessingInstructions
	{
		public IIdleActionDesc[] GetAvailableActions()
		{
			return new IIdleActionDesc[]{new EmptyIdleActionDesc(), new SimpleIdleActionDesc(1), new SimpleIdleActionDesc(2), new SimpleIdleActionDesc(3), new SimpleIdleActionDesc(4)};
		}
	}
}
