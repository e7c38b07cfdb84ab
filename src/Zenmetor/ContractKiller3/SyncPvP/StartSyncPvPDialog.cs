/*
 * Modal dialog that tracks a running match-start operation. Each frame it copies the operation's
 * progress message into the label and shows the cancel control only while the progress allows
 * cancelling. Cancel is forwarded to the operation. Create must be used, because Update reads the
 * operation that Create assigns.
 */
using Zenmetor.AOps;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP
{
	public class StartSyncPvPDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/SyncPvP/StartSyncPvPDialog";
		private IAction<SyncPvpMatchStartProgress> _operation;
		
	    public LabelLocalization progressLabel;
		public GameObject cancelRoot;

		public static StartSyncPvPDialog Create(IAction<SyncPvpMatchStartProgress> operation)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as StartSyncPvPDialog;
			dialog._operation = operation;
			dialog.Init();
			return dialog;
		}
		
		public void HandleCancelButtonPressed()
		{
			_operation.Cancel();
		}
		
		void Update ()
		{
			progressLabel.nonLocalizedText = _operation.progress.message;
			cancelRoot.SetActive(_operation.progress.canCancel);
		}
	}
}
