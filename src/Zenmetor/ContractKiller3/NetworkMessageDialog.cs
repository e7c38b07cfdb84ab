/*
 * Creates a plain message modal from its prefab and registers it. It adds no behaviour to
 * ModalDialogContent, so showing, hiding and closing use the base methods.
 */
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	// This class displays a simple message dialog.
	public class NetworkMessageDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/NetworkMessageDialog";
		
		public static NetworkMessageDialog Create()
		{
			NetworkMessageDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as NetworkMessageDialog;
			dialog.Init();
			return dialog;
		}
	}
}
