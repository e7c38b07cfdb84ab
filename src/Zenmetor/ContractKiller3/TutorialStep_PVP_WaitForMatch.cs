/*
 * Focuses the find-match button and waits for a PVPMatchupScreen to open. OnStart disables
 * colliders, listens for screen openings, reveals, focuses and points at the button, and opens a
 * story dialog. OnFinish logs TUI_PVP_FIND_OPPONENT and restores colliders, and OnCleanup detaches
 * the handler.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{

public class TutorialStep_PVP_WaitForMatch: TutorialStep
{
	bool _pvpMatchupOpened;
	object _storedCollidersState;


	public TutorialStep_PVP_WaitForMatch () {}


	protected override void OnStart ()
	{
		// Unlike the landing step, this step disables colliders in OnStart rather than OnPrepare,
		// and restores the stored state only in OnFinish.
		_storedCollidersState = TutorialColliders.Disable ();

		_pvpMatchupOpened = false;
		BaseScreen.OnScreenOpened += OnScreenOpened;

		ShowAndUnlock (TutorialElements.ItemType.FindMatch);
		hud.Focus.FocusOn (TutorialElements.ItemType.FindMatch);
		hud.Arrow.PointAt (hud.Elements.GetFirst (TutorialElements.ItemType.FindMatch), UIWidget.Pivot.TopLeft);

		StoryDialog.Create ("LID_STORY_FIND_MATCH_TITLE", "LID_STORY_FIND_MATCH_TEXT");
	}


	protected override void OnFinish ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.TUI_PVP_FIND_OPPONENT);
		TutorialColliders.Restore (_storedCollidersState);
	}


	protected override void OnCleanup (){ BaseScreen.OnScreenOpened -= OnScreenOpened; }


	protected override bool IsComplete (){ return _pvpMatchupOpened; }


	void OnScreenOpened (BaseScreen screen){ UpdateScreen (screen); }


	void UpdateScreen (BaseScreen screen)
	{
		if (screen as PVPMatchupScreen != null) {
			_pvpMatchupOpened = true;
			return;
		}
	}
}
}
