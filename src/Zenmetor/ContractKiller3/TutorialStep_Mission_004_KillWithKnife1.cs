/*
 * First knife-kill prompt of the fourth mission. It uses the LID_TM_THROW_KNIFE_1 text and logs
 * T4_FIRST_GUARD_KILLED once any unit death ends the step.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_004_KillWithKnife1: TutorialStep_KillWithKnife
{
	public TutorialStep_Mission_004_KillWithKnife1 (): base ("LID_TM_THROW_KNIFE_1") { }


	protected override void OnFinish ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T4_FIRST_GUARD_KILLED);
		base.OnFinish ();
	}
}
}
