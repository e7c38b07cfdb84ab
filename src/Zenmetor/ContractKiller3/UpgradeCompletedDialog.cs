using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Tells the player that an upgrade has finished: one button goes to the upgraded item, the
	/// other closes the dialog.
	/// </summary>
	public class UpgradeCompletedDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/UpgradeCompletedDialog";

		public LabelLocalization Message;

		private Action _onGoTo;
		private Action _onClose;

		public static UpgradeCompletedDialog Create(string message, Action onGoTo, Action onClose)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as UpgradeCompletedDialog;
			dialog.Message.nonLocalizedText = message;
			dialog._onGoTo = onGoTo;
			dialog._onClose = onClose;
			dialog.Init();
			return dialog;
		}

		public void OnGoToTapped()
		{
			Destroy();
			LangUtils.InvokeEvent(_onGoTo);
		}

		public void OnContinueTapped()
		{
			Destroy();
			LangUtils.InvokeEvent(_onClose);
		}
	}
}
