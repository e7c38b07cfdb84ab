/*
 * Second knife-kill prompt. It matches the first but uses the LID_TM_THROW_KNIFE_2 text and logs
 * T4_SECOND_GUARD_KILLED.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_004_KillWithKnife2: TutorialStep_KillWithKnife
{
	public TutorialStep_Mission_004_KillWithKnife2 (): base ("LID_TM_THROW_KNIFE_2") { }


	protected override void OnFinish ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T4_SECOND_GUARD_KILLED);
		base.OnFinish ();
	}
}
}
