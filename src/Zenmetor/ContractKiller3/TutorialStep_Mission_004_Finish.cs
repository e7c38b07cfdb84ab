/*
 * Waits for the fourth mission to end with everything but consumables shown, and also reveals and
 * unlocks the knife button. Closing the result dialog logs T4_FINISH.
 */
using Zenmetor.ContractKiller3.Game.Server;


namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_004_Finish: TutorialStep_WaitForLevelFinished
{
	public TutorialStep_Mission_004_Finish ()
		: base () { }


	protected override void OnStart ()
	{
		base.OnStart ();
		ShowAll ();
		HideConsumables ();

		ShowAndUnlock (TutorialElements.ItemType.KnifeButon);
	}


	protected override void OnResultDialogClosed ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T4_FINISH);
	}
}
}
