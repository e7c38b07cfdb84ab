/*
 * Second knife-button tap step. It is identical to the base except that finishing logs
 * T4_KNIFE_SELECTED2.
 */
namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_004_TapKnifeButton2: TutorialStep_TapKnifeButton
{
	public TutorialStep_Mission_004_TapKnifeButton2 () { }


	protected override void OnFinish ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T4_KNIFE_SELECTED2);
		base.OnFinish ();
	}
}
}
