/*
 * Modal that wraps a configurable "what's new" content prefab. Create returns null, and no dialog
 * is created, when no content path is configured. Otherwise the content is instantiated into the
 * "Content" child and then every label is re-localized. An Env.isWhatsNew flag, polled each frame,
 * closes the dialog.
 */
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class WhatsNewDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/WhatsNewDialog";

		public static WhatsNewDialog Create()
		{
			string whatsNewDialogPath = Env.play.GetWhatsNewDialogPath();
			if (string.IsNullOrEmpty(whatsNewDialogPath))
			{
				return null;
			}
			WhatsNewDialog whatsNewDialog = ModalDialog.CreateFrom(RESOURCE_PATH) as WhatsNewDialog;
			// The content is added before InitLabels so that its labels are included in the
			// re-localization pass.
			whatsNewDialog.InitContent(whatsNewDialogPath);
			whatsNewDialog.InitLabels();
			whatsNewDialog.Init();
			return whatsNewDialog;
		}

		private void Update()
		{
			// When raised, the flag closes the dialog and is reset, so it acts once.
			if (Env.isWhatsNew)
			{
				Destroy();
				Env.isWhatsNew = false;
			}
		}

		private void InitContent(string path)
		{
			GameObject content = Utils.LoadAndInstantiate(path);
			Transform parent = Utils.FindChildTransform(base.transform, "Content");
			Utils.PlaceUnder(content, parent);
			// The local transform is reset so the content sits at the "Content" origin with no
			// rotation and unit scale.
			content.transform.localPosition = Vector3.zero;
			content.transform.localRotation = Quaternion.identity;
			content.transform.localScale = Vector3.one;
		}

		private void InitLabels()
		{
			// Without a ScreensManager there is no font provider, so labels keep their prefab
			// settings.
			if (null != ScreensManager.Instance)
			{
				// true includes labels on inactive objects, so hidden parts of the content are
				// localized too.
				LabelLocalization[] componentsInChildren = GetComponentsInChildren<LabelLocalization>(true);
				foreach (LabelLocalization labelLocalization in componentsInChildren)
				{
					labelLocalization.fontProvider = ScreensManager.Instance.FontProvider;
					labelLocalization.UpdateLocalization();
				}
			}
		}
	}
}
