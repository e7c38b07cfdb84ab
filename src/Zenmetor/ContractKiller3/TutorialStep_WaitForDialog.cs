/*
 * Shows an OK dialog with the localized PVP-complete caption and body, and completes once its
 * close callback sets the flag; the flag is reset on each start.
 */
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class TutorialStep_WaitForDialog : TutorialStep
	{
		private bool _dialogClosed;

		public TutorialStep_WaitForDialog()
		{
		}

		protected override void OnStart()
		{
			_dialogClosed = false;
			StandardDialog.CreateOK(Strings.GetString("LID_TM_PVP_COMPLETE_CAPTION"), Strings.GetString("LID_TM_PVP_COMPLETE_BODY"), OnDialogClosed);
		}

		protected override void OnFinish()
		{
		}

		protected override void OnCleanup()
		{
		}

		protected override bool IsComplete()
		{
			return _dialogClosed;
		}

		private void OnDialogClosed()
		{
			_dialogClosed = true;
		}
	}
}
