/*
 * Runs the PVP mission through the base level-finish wait and adds one-shot reactions. Each
 * handler unsubscribes itself after its first call. The TutorialHUD start shows everything but
 * consumables, and the level load logs TPVP_START and opens a story dialog. Gameplay finishing
 * sets the tutorial step to Complete, and closing the result dialog logs TPVP_FINISH.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{

public class TutorialStep_PVP_WaitForMissionFinish: TutorialStep_WaitForLevelFinished,
													LevelLoadedMessage.ISubscriber,
													TutorialHUDStartedMessage.ISubscriber
{
	int _enemiesKilled;


	public TutorialStep_PVP_WaitForMissionFinish ()
		: base () { }


	protected override void OnStart ()
	{
		base.OnStart ();

		GameMessenger.Get <TutorialHUDStartedMessage> ().Subscribe (this);
		GameMessenger.Get <LevelLoadedMessage> ().Subscribe (this);
	}


	protected override void OnFinish () { base.OnFinish (); }


	protected override void OnCleanup ()
	{
		// Unsubscribing again here covers the case where either message never arrived before
		// cleanup.
		base.OnCleanup ();
		GameMessenger.Get <TutorialHUDStartedMessage> ().Unsubscribe (this);
		GameMessenger.Get <LevelLoadedMessage> ().Unsubscribe (this);
	}


	public void OnTutorialHUDStarted (TutorialHUD thud)
	{
		ShowAll ();
		HideConsumables ();
		GameMessenger.Get <TutorialHUDStartedMessage> ().Unsubscribe (this);
	}


	public void OnLevelLoaded ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.TPVP_START);
		StoryDialog.Create ("LID_STORY_PVP_KILL_ALL_TITLE", "LID_STORY_PVP_KILL_ALL_TEXT");
		GameMessenger.Get <LevelLoadedMessage> ().Unsubscribe (this);
	}


	protected override void OnUnitDied ()
	{
		_enemiesKilled++;

		if (_enemiesKilled == 4) {
		}
	}


	protected override void OnGameplayFinished ()
	{
		Env.play.SetTutorialStep (TutorialData.Step.Complete, true);
	}


	protected override void OnResultDialogClosed ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.TPVP_FINISH);
	}
}
}
