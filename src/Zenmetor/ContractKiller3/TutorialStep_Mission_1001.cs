/*
 * Load step for the challenge mission tutorial_mission_1001. It logs TCHAL_START when the step
 * finishes after the level has loaded.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_1001: TutorialStep_Mission
{
	public TutorialStep_Mission_1001 ()
		: base (TutorialData.Step.Mission_1001, "tutorial_mission_1001") { }


	protected override void OnFinish ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.TCHAL_START);
		base.OnFinish ();
	}
}
}
