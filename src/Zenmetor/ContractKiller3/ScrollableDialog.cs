/*
 * Shows a modal with a title and a scrollable message, and runs an optional callback when OK is
 * tapped.
 */
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class ScrollableDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/ScrollableDialog";

		public LabelLocalization Title = null;
		public LabelLocalization Message = null;
		public UIScrollView ScrollView = null;

		[HideInInspector]
		public System.Action OnOk;

		
		public override bool IsScaleAnimationEnabled()
		{
			return false;
		}
		
		public static ScrollableDialog Create(string title, string message, System.Action onOk = null)
		{
			var dlg = ModalDialog.CreateFrom(RESOURCE_PATH) as ScrollableDialog;

			dlg.Title.nonLocalizedText = title;
			dlg.Message.nonLocalizedText = message;

			var label = dlg.Message.GetComponent<UILabel>();
			var boxCollider = dlg.Message.GetComponent<BoxCollider>();;

			// The collider is sized to the label and centred half its height below the origin; for
			// example, a height of 400 gives center.y -200.
			boxCollider.size = new Vector3(label.width, label.height);
			Vector3 center = boxCollider.center;
			center.y = -(label.height / 2.0f);
			boxCollider.center = center;

			dlg.ScrollView.panel.widgetsAreStatic = true;
			dlg.ScrollView.panel.Refresh();

			dlg.OnOk = onOk;
			dlg.Init();

			return dlg;
		}

		public void OnOKTapped()
		{
			// The callback runs before the dialog is destroyed.
			LangUtils.InvokeEvent(OnOk);
			Destroy();
		}
	}
}
