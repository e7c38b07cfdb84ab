/*
 * Ends the tutorial. When it starts, it reports completion to analytics and achievements, notifies
 * several Env services, marks the player info as tutorial-completed and opens the landing screen.
 * IsComplete always returns true, so the step waits for nothing.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Complete: TutorialStep
{
	public TutorialStep_Complete (): base (TutorialData.Step.Complete) { }

	protected override void OnStart ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.TUTORIAL_COMPLETED);

		Env.achievements.Process (AchievementType.CompleteTutorial);
		// Flush is called right after Process, so the new achievement is not left waiting for a
		// later flush.
		Env.achievements.Flush ();

		Env.playhaven.TutorialEnd ();
		Env.adjust.TutorialComplete ();
		AJavaTools.PlayerInfo.SetTutorialCompleted (true);
		Env.netflow.EnableExceptionsHandling ();

		// Outside the menu scene, the landing screen is queued and the menu is loaded. When
		// already in the menu scene, the screen is switched in place.
		if (!UnityEngine.Application.loadedLevelName.Equals (Env.props.SKU.Runtime.MENU_SceneName)) {
			ScreensManager.StartFrom<LandingScreen> ();
			LevelLoader.LoadMenu ();
		}
		else {
			ScreensManager.Instance.SwitchTo<LandingScreen> ();
		}
	}


	protected override void OnFinish () { }

	protected override void OnCleanup () { }

	protected override bool IsComplete ()
	{
		return true;
	}
}
}
