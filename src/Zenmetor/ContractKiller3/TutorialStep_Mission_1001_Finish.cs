/*
 * Waits for the challenge mission to end with everything but consumables and weapon switch shown.
 * Closing the result dialog logs TCHAL_FINISH.
 */
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_1001_Finish: TutorialStep_WaitForLevelFinished
{
	public TutorialStep_Mission_1001_Finish ()
		: base () { }


	protected override void OnStart ()
	{
		base.OnStart ();
		ShowAll ();
		HideConsumables ();
		HideWeaponSwitch ();
	}


	protected override void OnResultDialogClosed ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.TCHAL_FINISH);
	}
}
}
