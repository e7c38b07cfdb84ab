/*
 * Opens a dialog with its scale animation turned off. When the reference data gives a content
 * prefab path, Create instantiates that prefab and passes the dialog's scroll view to its
 * TrapsInformationDialogContent, which moves itself inside. The content is set up before Init.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class TrapsInformationDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/TrapsInformationDialog";
		public const string DEFAULT_CONTENT_PATH_ID = "traps_info_default_dialog_content_path";

		public LabelLocalization Title;
		public UIScrollView ScrollView;

		public override bool IsScaleAnimationEnabled()
		{
			return false;
		}

		public static TrapsInformationDialog Create()
		{
			// This is a direct cast, so a prefab of the wrong type throws an InvalidCastException
			// here instead of producing null.
			var dialog = (TrapsInformationDialog) ModalDialog.CreateFrom(RESOURCE_PATH);
			string defaultContentPath = RefUtils.GetString(Env.play.reference, DEFAULT_CONTENT_PATH_ID);

			if (!string.IsNullOrEmpty(defaultContentPath))
			{
				var contentGO = Utils.LoadAndInstantiate(defaultContentPath);
				contentGO.GetComponent<TrapsInformationDialogContent>().Init(dialog.ScrollView);
			}

			dialog.Init();
			return dialog;
		}
	}
}
