/*
 * Waits for the first mission's level to finish. Only fire, zoom, cover and the two cover-change
 * buttons are visible and unlocked, along with the finish-mission message. Victory hides the
 * message and logs T1_VICTORY; closing the result dialog logs T1_FINISH.
 */
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;


namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_001_Finish: TutorialStep_WaitForLevelFinished
{
	public TutorialStep_Mission_001_Finish ()
		: base () { }


	protected override string Text (){ return "LID_TM_FINISH_MISSION"; }


	protected override void OnStart ()
	{
		base.OnStart ();

		HideAll ();
		ShowAndUnlock (TutorialElements.ItemType.Fire);
		ShowAndUnlock (TutorialElements.ItemType.ZoomButton);
		ShowAndUnlock (TutorialElements.ItemType.CoverButton);
		ShowAndUnlock (TutorialElements.ItemType.ChangeCoverLeft);
		ShowAndUnlock (TutorialElements.ItemType.ChangeCoverRight);

		hud.Message.Show (LocalizedText);
	}


	protected override void OnGameplayFinished ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T1_VICTORY);
		hud.Message.Hide ();
	}


	protected override void OnResultDialogClosed ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T1_FINISH);
	}


	/// <summary>
	/// Overridden as empty, so unit deaths during this step trigger nothing here.
	/// </summary>
	protected override void OnUnitDied () { }
}
}
