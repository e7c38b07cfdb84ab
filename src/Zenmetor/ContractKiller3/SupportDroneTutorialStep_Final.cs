/*
 * Ends the support drone tutorial: it restores the drone state, completes the tutorial, then shows
 * a modal wait while the network operation queue flushes. The flush callback hides the wait,
 * enables the auto resolver and shows an OK dialog whose button completes the step. Finishing the
 * step unlocks the bank button.
 */
namespace Zenmetor.ContractKiller3
{
	public class SupportDroneTutorialStep_Final : TutorialStep
	{
		private bool _finalDialogClosed;

		protected override void OnStart()
		{
			_finalDialogClosed = false;

			RestoreSupportDroneState();
			CompleteSupportDroneTutorial();

			DialogWait.ShowModal();

			Env.netflow.FlushOperationsQueue(() =>
			{
				DialogWait.HideModal();

				Env.netflow.EnableAutoResolver();

				ShowTutorialCompletionDialog();
			});
		}

		protected override void OnFinish()
		{
			ScreensManager.Instance.TopBoard.BankButton.SetLocked(false);
		}

		protected override void OnCleanup()
		{
		}

		protected override bool IsComplete()
		{
			return _finalDialogClosed;
		}

		private void OnOK()
		{
			_finalDialogClosed = true;
		}

		private void RestoreSupportDroneState()
		{
			Env.supportDroneTutorial.RestoreDroneState();
		}

		private void CompleteSupportDroneTutorial()
		{
			Env.play.CompleteSupportDroneTutorial();
		}

		private void ShowTutorialCompletionDialog()
		{
			StandardDialog.CreateOK(Zenmetor.Localization.Strings.GetString("LID_SDT_COMPLETE_TITLE"), 
				Zenmetor.Localization.Strings.GetString("LID_SDT_COMPLETE_TEXT"), OnOK);
		}
	}
}
