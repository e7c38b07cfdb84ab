/*
 * Shows the VIP-event start dialog, reusing the new-level dialog's setup with a fixed second
 * argument of 0.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class VIPEventStartedDialog : VIPEventNewLevelDialog
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventStartedDialog";

		public static VIPEventStartedDialog Create(VIPEventRef eventRef)
		{
			VIPEventStartedDialog vipEventStartedDialog = ModalDialog.CreateFrom(RESOURCE_PATH) as VIPEventStartedDialog;
			vipEventStartedDialog.Init(eventRef);
			return vipEventStartedDialog;
		}

		/// <summary>
		/// This hides the base Init(VIPEventRef). Create's call binds here because the variable's
		/// static type is VIPEventStartedDialog.
		/// </summary>
		protected new void Init(VIPEventRef eventRef)
		{
			Init(eventRef, 0);
		}
	}
}
