/*
 * Load step for the fourth mission. It logs T4_START when the step finishes, once the level has
 * loaded.
 */
using Zenmetor.ContractKiller3.Game.Server;


namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_004: TutorialStep_Mission
{
	public TutorialStep_Mission_004 (): base (TutorialData.Step.Mission_004, "tutorial_mission_004") { }


	protected override void OnFinish ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T4_START);
		base.OnFinish ();
	}
}
}
