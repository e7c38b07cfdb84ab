/*
 * Builds a modal help dialog from a prefab, sets its title from a localization id, can load a
 * content prefab into its scroll view, and lets the caller attach a one-shot action to its button.
 * Both factory methods call InitContent before Init. CreateScrollableText also writes the message
 * into every label of the loaded content. InitContent gives every label in the dialog the screen
 * manager's font provider and refreshes it, then refreshes the scroll panel and resets its
 * position.
 */
using System;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class HelpDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/HelpDialog";
		private const string TEXT_CONTENT_RESOURCE_PATH = "GUI/Common/Prefabs/HelpTextContent";

		public UIScrollView ScrollView;

		public LabelLocalization titleLabel;
		public LabelLocalization buttonLabel;
		public GameObject closeButton;

		/// <summary>
		/// Cleared right after it runs in OnButtonPressed, so a later press only destroys the
		/// dialog.
		/// </summary>
		Action _oneTimeButtonHandler;

		public override bool IsScaleAnimationEnabled()
		{
			return false;
		}

		public static HelpDialog CreateScrollableText(string titleLID, string messageLID)
		{
			HelpDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as HelpDialog;
			GameObject content = dialog.InitContent(TEXT_CONTENT_RESOURCE_PATH, titleLID);

			// Every label in the loaded content, inactive ones included, gets the same message,
			// set after InitContent has already refreshed the labels.
			var loc = content.GetComponentsInChildren<LabelLocalization>(true/*include inactive*/);
			foreach (var l in loc)
			{
				l.nonLocalizedText = Strings.GetString(messageLID);
			}

			dialog.Init();

			return dialog;
		}

		public static HelpDialog Create(string contentPath, string titleLabelLid)
		{
			HelpDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as HelpDialog;
			dialog.InitContent(contentPath, titleLabelLid);
			dialog.Init();
			return dialog;
		}

		public void SetOneTimeButtonHandler(Action handler)
		{
			_oneTimeButtonHandler = handler;
		}

		public void SetButtonLabel(string buttonLID)
		{
			if (buttonLabel != null)
			{
				buttonLabel.nonLocalizedText = Strings.GetString(buttonLID);
			}
		}

		public void SetActiveCloseButton(bool active)
		{
			if (closeButton != null)
			{
				closeButton.SetActive(active);
			}
		}

		public void OnButtonPressed()
		{
			if (_oneTimeButtonHandler != null)
			{
				_oneTimeButtonHandler();
				_oneTimeButtonHandler = null;
			}

			Destroy();
		}

		GameObject InitContent(string helpContentPath, string titleLabelLid)
		{
			GameObject content = null;

			titleLabel.nonLocalizedText = Strings.GetString(titleLabelLid);

			// A null or empty path skips loading, so only the title is set and the method returns
			// null.
			if (!string.IsNullOrEmpty(helpContentPath))
			{
				content = Utils.LoadAndInstantiate(helpContentPath);
				Utils.PlaceUnder(content, ScrollView.transform);
			}

			var loc = GetComponentsInChildren<LabelLocalization>(true/*include inactive*/);
			foreach (var l in loc)
			{
				l.fontProvider = ScreensManager.Instance.FontProvider;
				l.UpdateLocalization();
			}

			// The panel refresh and ResetPosition run after the content is parented, so the scroll
			// view works from the new content.
			ScrollView.panel.widgetsAreStatic = true;
			ScrollView.panel.Refresh();
			ScrollView.ResetPosition();

			return content;
		}
	}
}
