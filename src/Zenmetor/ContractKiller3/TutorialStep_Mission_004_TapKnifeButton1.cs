/*
 * First knife-button tap step. After the base start it hides mission tags, and finishing logs
 * T4_KNIFE_SELECTED1.
 */
namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_004_TapKnifeButton1: TutorialStep_TapKnifeButton
{
	public TutorialStep_Mission_004_TapKnifeButton1 () { }


	protected override void OnStart ()
	{
		base.OnStart ();
		GameMessenger.Get <MessageMissionTagVisibility> ().Send (false);
	}


	protected override void OnFinish ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T4_KNIFE_SELECTED1);
		base.OnFinish ();
	}
}
}
