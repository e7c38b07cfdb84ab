/*
 * A tutorial step with no start, finish or cleanup behaviour. IsComplete always returns false, so
 * the step never completes on its own.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	public class SupportDroneTutorialStep_Empty : TutorialStep
	{
		public SupportDroneTutorialStep_Empty()
		{
		}

		protected override void OnStart()
		{
		}

		protected override void OnFinish()
		{
		}

		protected override void OnCleanup()
		{
		}

		protected override bool IsComplete()
		{
			return false;
		}
	}
}
