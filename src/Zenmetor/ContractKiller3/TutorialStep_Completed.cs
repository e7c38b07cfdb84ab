/*
 * Handles an already-completed tutorial. On start it only enables the netflow auto resolver, and
 * IsComplete always returns true, so the step ends at once.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Completed: TutorialStep
{
	public TutorialStep_Completed (): base (TutorialData.Step.Completed) { }

	protected override void OnStart ()
	{
		Env.netflow.EnableAutoResolver ();
	}


	protected override void OnFinish () { }

	protected override void OnCleanup () { }

	protected override bool IsComplete ()
	{
		return true;
	}
}
}
