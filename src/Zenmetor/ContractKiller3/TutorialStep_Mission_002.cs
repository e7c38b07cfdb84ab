/*
 * Load step for the second mission. T2_START is sent from OnFinish, which runs once the level has
 * loaded and the step ends, not from OnStart.
 */
using Zenmetor.ContractKiller3.Game.Server;


namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_002: TutorialStep_Mission
{
	public TutorialStep_Mission_002 (): base (TutorialData.Step.Mission_002, "tutorial_mission_002") { }


	protected override void OnFinish ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T2_START);
		base.OnFinish ();
	}
}
}
