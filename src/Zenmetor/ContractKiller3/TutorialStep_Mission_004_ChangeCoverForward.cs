/*
 * Forward cover-change prompt for the fourth mission. Before the base sets up the forward-button
 * prompt, it hides the HUD, sends Fire with pressed false to release any held fire, and makes
 * mission tags visible. Finishing logs T4_MOVED_FORWARD.
 */
namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_004_ChangeCoverForward: TutorialStep_ChangeCover
{
	public TutorialStep_Mission_004_ChangeCoverForward (): base (TutorialElements.ItemType.ChangeCoverForward,
																 UIWidget.Pivot.BottomRight,
																 "LID_TM_GO_FORWARD") { }


	protected override void OnStart ()
	{
		HideAll ();
		GameMessenger.Get <MessageInput> ().Send (MessageInput.Type.Fire, false);
		GameMessenger.Get <MessageMissionTagVisibility> ().Send (true);

		base.OnStart ();
	}


	protected override void OnFinish ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T4_MOVED_FORWARD);
		base.OnFinish ();
	}
}
}
