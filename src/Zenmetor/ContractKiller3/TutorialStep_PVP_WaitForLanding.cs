/*
 * Guides the player to the PVP button on the bottom board and waits for a PVPLandingScreen to
 * open. OnPrepare disables colliders. OnStart refreshes board locks, focuses the PVP button,
 * points the arrow at it a frame later and listens to BaseScreen.OnScreenOpened. OnFinish logs
 * TUI_PVP, restores colliders and clears the button focus, and OnCleanup detaches the handler.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{

public class TutorialStep_PVP_WaitForLanding: TutorialStep
{
	bool _pvpLandingOpened;
	object _storedCollidersState;


	public TutorialStep_PVP_WaitForLanding (): base ()
	{
	}


	protected override void OnPrepare ()
	{
		_storedCollidersState = TutorialColliders.Disable ();
	}


	protected override void OnStart ()
	{
		ScreensManager.Instance.BottomBoard.UpdateLocks ();

		TutorialBottomBoard.SetButtonFocus (TutorialBottomBoard.Button.PVP, true);
		// The arrow placement is deferred by one frame, so it runs after UpdateLocks and
		// SetButtonFocus have taken effect.
		DelayedCall.ExecuteOnNextFrame (() => {
			                                hud.Arrow.PointAtCenter (TutorialBottomBoard.GetButtonWidget (
						                                TutorialBottomBoard.Button.PVP));
		                                });

		_pvpLandingOpened = false;
		BaseScreen.OnScreenOpened += OnScreenOpened;
	}


	protected override void OnFinish ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.TUI_PVP);
		TutorialColliders.Restore (_storedCollidersState);
		TutorialBottomBoard.SetButtonFocus (TutorialBottomBoard.Button.PVP, false);
	}


	protected override void OnCleanup (){ BaseScreen.OnScreenOpened -= OnScreenOpened; }


	protected override bool IsComplete (){ return _pvpLandingOpened; }


	void OnScreenOpened (BaseScreen screen){ UpdateScreen (screen); }


	void UpdateScreen (BaseScreen screen)
	{
		// Only a PVPLandingScreen sets the flag; any other screen opening leaves it as it was.
		if (screen as PVPLandingScreen != null) {
			_pvpLandingOpened = true;
		}
	}
}
}
