/*
 * A do-nothing step. Every hook is empty and IsComplete always returns false, so it never finishes
 * by itself.
 */
using Zenmetor.ContractKiller3.Game.Server;


namespace Zenmetor.ContractKiller3
{


public class TutorialStep_Empty: TutorialStep
{
	public TutorialStep_Empty (): base () { }

	protected override void OnStart (){ }

	protected override void OnFinish (){ }

	protected override void OnCleanup (){ }

	protected override bool IsComplete (){ return false; }
}
}
