/*
 * Waits for the third mission to end while tracking the boss objective. OnStart shows everything
 * but consumables and subscribes to boss-tag and objective messages; OnCleanup removes both
 * subscriptions after the base cleanup. The first boss tag shows a message and logs
 * T3_TARGET_TAGGED, and a BossKilled result logs T3_TARGET_KILLED. Victory logs T3_VICTORY and
 * closing the result dialog logs T3_FINISH.
 */
using Zenmetor.ContractKiller3.Game.Server;


namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_003_Finish: TutorialStep_WaitForLevelFinished,
											   MessageBossTagged.ISubscriber,
											   MessageObjectiveResult.ISubscriber
{
	/// <summary>
	/// Makes the tag message and its analytics event fire only once per run. It is reset in
	/// OnStart, so repeated tags are ignored.
	/// </summary>
	bool _bossWasTagged;


	public TutorialStep_Mission_003_Finish ()
		: base () { }


	protected override void OnStart ()
	{
		base.OnStart ();
		ShowAll ();
		HideConsumables ();

		_bossWasTagged = false;
		GameMessenger.Get <MessageBossTagged> ().Subscribe (this);
		GameMessenger.Get <MessageObjectiveResult> ().Subscribe (this);
	}


	protected override void OnFinish () { base.OnFinish (); }


	protected override void OnCleanup ()
	{
		base.OnCleanup ();
		GameMessenger.Get <MessageBossTagged> ().Unsubscribe (this);
		GameMessenger.Get <MessageObjectiveResult> ().Unsubscribe (this);
	}


	public void OnBossTagged ()
	{
		if (!_bossWasTagged) {
			hud.Message.ShowLocalized ("LID_TM_BOSS_TAGGED");
			_bossWasTagged = true;
			Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T3_TARGET_TAGGED);
		}
	}


	public void OnObjectiveResult (ObjectiveResult result)
	{
		if (result == ObjectiveResult.BossKilled)
			Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T3_TARGET_KILLED);
	}


	protected override void OnGameplayFinished ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T3_VICTORY);
	}


	protected override void OnResultDialogClosed ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T3_FINISH);
	}
}
}
