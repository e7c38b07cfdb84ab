/*
 * Load step for the third mission. It logs T3_START right after the base has set the mission and
 * started the game.
 */
using Zenmetor.ContractKiller3.Game.Server;


namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_003: TutorialStep_Mission
{
	public TutorialStep_Mission_003 (): base (TutorialData.Step.Mission_003, "tutorial_mission_003") { }


	protected override void OnStart ()
	{
		base.OnStart ();
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T3_START);
	}
}
}
