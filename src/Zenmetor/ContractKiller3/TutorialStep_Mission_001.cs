/*
 * First tutorial mission. It loads tutorial_mission_001 through the base and records T1_START
 * after the base has started the game.
 */
using Zenmetor.ContractKiller3.Game.Server;


namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_001: TutorialStep_Mission
{
	public TutorialStep_Mission_001 ()
		: base (TutorialData.Step.Mission_001, "tutorial_mission_001") { }


	protected override void OnStart ()
	{
		base.OnStart ();
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T1_START);
	}


	protected override void OnFinish ()
	{
		base.OnFinish ();
	}
}
}
