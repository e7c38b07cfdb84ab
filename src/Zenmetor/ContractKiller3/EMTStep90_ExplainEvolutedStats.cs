/*
 * Tutorial step that shows a help dialog about evolved weapon stats, then makes the player leave
 * through the top board back button. Colliders stay disabled from preparation until finish. The
 * dialog button reroutes the back button, and pressing it completes the step while still running
 * the screen's own back action.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3
{
	public class EMTStep90_ExplainEvolutedStats : EliteModeTutorialStep
	{
		private object _savedColliders;
		private bool _backButtonPressed = false;
		private Action _savedBackEvent;

		public EMTStep90_ExplainEvolutedStats(EliteModeTutorialState requiredState)
			: base(requiredState)
		{}

		protected override void OnPrepare()
		{
			base.OnPrepare();
			_savedColliders = TutorialColliders.Disable();
		}

		protected override void OnStart()
		{
			base.OnStart();

			var dialog = HelpDialog.Create(_consts.explainNewStatsDialogContentPath, EliteModeTutorialConsts.explainNewStatsDialogTitle);
			dialog.SetOneTimeButtonHandler(RouteBackToCampaign);
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT8_EVO_AR_TECH);
		}

		protected override void OnFinish()
		{
			base.OnFinish();
			TutorialColliders.Restore(_savedColliders);

			Env.play.SetEliteModeTutorialState(EliteModeTutorialState.WeaponEvolutionComplete);
		}

		protected override bool IsComplete()
		{
			return _backButtonPressed;
		}

		private void RouteBackToCampaign()
		{
			_savedBackEvent = ScreensManager.Instance.TopBoard.GetCurrentBackAction();
			// All tutorial colliders are off at this point, so the back button's collider has to
			// be turned on by hand for the tap to register.
			ScreensManager.Instance.TopBoard.BackButton.collider.enabled = true;
			ScreensManager.Instance.TopBoard.SetBackButtonEnabled(true);
			ScreensManager.Instance.TopBoard.SetBackAction(OnBackButtonPressed);
			hud.Arrow.PointAt(ScreensManager.Instance.TopBoard.BackButton.GetComponent<UIWidget>(), UIWidget.Pivot.BottomRight);
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT8_EVO_AR_OK);
		}

		private void OnBackButtonPressed()
		{

			hud.Arrow.Hide();
			_backButtonPressed = true;
			// Running the saved action keeps the back navigation the screen had before it was
			// replaced.
			if (_savedBackEvent != null) _savedBackEvent();
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT8_EVO_AR_BACK);
		}
	}
}
