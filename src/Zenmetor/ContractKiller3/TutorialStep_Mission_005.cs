/*
 * Load step for the fifth mission. T5_START is logged from OnFinish, after the level has loaded.
 */
using Zenmetor.ContractKiller3.Game.Server;


namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_005: TutorialStep_Mission
{
	public TutorialStep_Mission_005 ()
		: base (TutorialData.Step.Mission_005, "tutorial_mission_005") { }


	protected override void OnFinish ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T5_START);
		base.OnFinish ();
	}
}
}
