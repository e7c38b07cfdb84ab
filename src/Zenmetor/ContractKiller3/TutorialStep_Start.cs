/*
 * First tutorial step. It does nothing on start, reports completion at once, and logs
 * TUTORIAL_STARTED when it finishes.
 */
using Zenmetor.ContractKiller3.Game.Server;


namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Start: TutorialStep
{
	public TutorialStep_Start (): base (TutorialData.Step.Start){ }


	protected override void OnStart (){ }


	protected override void OnFinish ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.TUTORIAL_STARTED);
	}


	protected override void OnCleanup (){ }


	protected override bool IsComplete (){ return true; }
}
}
