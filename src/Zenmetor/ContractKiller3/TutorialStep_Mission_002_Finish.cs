/*
 * Waits for the second mission to end with the full HUD shown except consumables and weapon
 * switch. Victory logs T2_VICTORY, and closing the result dialog logs T2_FINISH.
 */
using Zenmetor.ContractKiller3.Game.Server;


namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_002_Finish: TutorialStep_WaitForLevelFinished
{
	public TutorialStep_Mission_002_Finish ()
		: base () { }


	protected override void OnStart ()
	{
		base.OnStart ();
		ShowAll ();
		HideConsumables ();
		HideWeaponSwitch ();
	}


	protected override void OnGameplayFinished ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T2_VICTORY);
	}


	protected override void OnResultDialogClosed ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T2_FINISH);
	}
}
}
