namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The rules of the VIP event, as the prefab writes them, with a button that closes it.
	/// </summary>
	public class VIPEventDetailsDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventDetailsDialog";

		public static VIPEventDetailsDialog Create()
		{
			VIPEventDetailsDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as VIPEventDetailsDialog;
			dialog.Init();
			return dialog;
		}

		void Update()
		{
			// The back key sets Env.isVIPText: the dialog closes, as its button does, and clears it.
			if (Env.isVIPText)
			{
				Destroy();
				Env.isVIPText = false;
			}
		}
	}
}
