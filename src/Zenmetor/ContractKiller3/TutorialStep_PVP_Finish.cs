/*
 * Landing-screen step that opens a story dialog once the screen has started. It completes only
 * after that dialog closes, when the close action sets the flag.
 */
using Zenmetor.ContractKiller3.Game.Server;


namespace Zenmetor.ContractKiller3
{

public class TutorialStep_PVP_Finish: TutorialStep_LandingScreen
{
	bool _storyWindowClosed;


	public TutorialStep_PVP_Finish (): base (TutorialData.Step.Interim) { _storyWindowClosed = false; }


	protected override bool IsComplete ()
	{
		return _storyWindowClosed;
	}


	protected override void OnScreenStarted ()
	{
		base.OnScreenStarted ();
		StoryDialog.Create ("LID_STORY_PVP_FINISH_TITLE", "LID_STORY_PVP_FINISH_TEXT").SetOnCloseAction (
			() => {
				_storyWindowClosed = true;
			});
	}
}
}
