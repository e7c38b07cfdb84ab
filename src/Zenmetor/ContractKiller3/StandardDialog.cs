/*
 * Builds modal message dialogs from the prefab at RESOURCE_PATH, each with a title, a message and
 * one of three button groups: a single OK, OK/Cancel, or Yes/No. Create loads the prefab, fills
 * the two texts, hides every group and runs Init. The other factories call Create, or build on
 * CreateOK and CreateOKCancel, then store the callbacks and switch one group on, so a group is
 * chosen only after Init has run. Each tap handler invokes its stored callback through
 * LangUtils.InvokeEvent and then destroys the dialog. A static flag, set when the application
 * resumes, makes Update relabel the Yes/No buttons of an open exit prompt on every frame after
 * that.
 */
using System;
using UnityEngine;
using Zenmetor.Localization;
using static AJavaTools;

namespace Zenmetor.ContractKiller3
{
	public class StandardDialog : ModalDialogContent
	{
		//====================================================================================================
		// EXPORTED VARIABLES - unity editor
		//====================================================================================================
		public LabelLocalization Title;
		public LabelLocalization Message;
		public GameObject OkGroup;
		public GameObject OkCancelGroup;
		public GameObject YesNoGroup;

		//====================================================================================================
		// PUBLIC VARIABLES
		//====================================================================================================
		[HideInInspector]
		public Action OnOk;
		[HideInInspector]
		public Action OnCancel;
		[HideInInspector]
		public Action OnYes;
		[HideInInspector]
		public Action OnNo;

		//====================================================================================================
		// OTHER VARIABLES
		//====================================================================================================
		private static bool _resumeCheck = false;
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/StandardDialog";

		//====================================================================================================
		// PUBLIC METHODS
		//====================================================================================================
		public static StandardDialog Create(string title, string message)
		{
			// The cast uses as, so the prefab's content component must be a StandardDialog for the
			// field accesses below to work.
			var dlg = ModalDialog.CreateFrom(RESOURCE_PATH) as StandardDialog;

			dlg.Title.nonLocalizedText = title;
			dlg.Message.nonLocalizedText = message;

			// All three groups start hidden, and each factory turns on the one it needs after
			// Create returns.
			dlg.OkGroup.SetActive(false);
			dlg.OkCancelGroup.SetActive(false);
			dlg.YesNoGroup.SetActive(false);

			dlg.Init();

			return dlg;
		}

		public static StandardDialog CreateOK(string title, string message, Action onOk = null)
		{
			var dlg = StandardDialog.Create(title, message);

			dlg.OnOk = onOk;

			dlg.OkGroup.SetActive(true);
			dlg.OkCancelGroup.SetActive(false);
			dlg.YesNoGroup.SetActive(false);

			// The first LabelLocalization under OkGroup is the button caption. It gets the LID_OK
			// key here, and CreateWithButton overwrites it afterwards.
			var labelLocalization = dlg.OkGroup.GetComponentInChildren<LabelLocalization>();
			labelLocalization.localizedText = new LocalizedString("LID_OK");

			return dlg;
		}

		public static StandardDialog CreateWithButton(string title, string message, Action onButton, string buttonTextId)
		{
			// Keeps the OK layout and callback, and changes only the caption to the given
			// localization id.
			var dlg = StandardDialog.CreateOK(title, message, onButton);

			var labelLocalization = dlg.OkGroup.GetComponentInChildren<LabelLocalization>();
			labelLocalization.localizedText = new LocalizedString(buttonTextId);
			return dlg;
		}

		public static StandardDialog CreateWithButtons(string title, string message, Action onButton1, string button1Text, Action onButton2, string button2Text)
		{
			// Button 1 maps to OK and button 2 to Cancel. Their captions are set as plain,
			// non-localized text on the labels found at the child paths "ButtonOK/Label" and
			// "ButtonCancel/Label".
			var dlg = StandardDialog.CreateOKCancel(title, message, onButton1, onButton2);
			
			dlg.OkCancelGroup.transform.Find("ButtonOK/Label").GetComponent<LabelLocalization>().nonLocalizedText = button1Text;
			dlg.OkCancelGroup.transform.Find("ButtonCancel/Label").GetComponent<LabelLocalization>().nonLocalizedText = button2Text;
			
			return dlg;
		}

		public static StandardDialog CreateOKCancel(string title, string message, Action onOk, Action onCancel = null)
		{
			var dlg = StandardDialog.Create(title, message);

			dlg.OnOk = onOk;
			dlg.OnCancel = onCancel;

			dlg.OkGroup.SetActive(false);
			dlg.OkCancelGroup.SetActive(true);
			dlg.YesNoGroup.SetActive(false);

			return dlg;
		}

		public static StandardDialog CreateYesNo(string title, string message, Action onYes, Action onNo = null)
		{
			var dlg = StandardDialog.Create(title, message);

			dlg.OnYes = onYes;
			dlg.OnNo = onNo;

			dlg.OkGroup.SetActive(false);
			dlg.OkCancelGroup.SetActive(false);
			dlg.YesNoGroup.SetActive(true);

			return dlg;
		}
		public static StandardDialog CreateTwoButton(string title, string message, Action onYes, Action onNo,
			string yesButtonText, string noButtonText)
		{
			var dlg = StandardDialog.Create(title, message);
			dlg.OnYes = onYes;
			dlg.OnNo = onNo;
			
			dlg.OkGroup.SetActive(false);
			dlg.OkCancelGroup.SetActive(false);
			dlg.YesNoGroup.SetActive(true);

			// GameObject.Find searches the whole scene by name, not just this dialog. If several
			// dialogs are open, the first "ButtonYes" and "ButtonNo" found receive these texts.
			UILabel yesButton = GameObject.Find("ButtonYes").GetComponentInChildren<UILabel>();
			if (yesButton != null)
			{
				yesButton.text = yesButtonText;
			}

			UILabel noButton = GameObject.Find("ButtonNo").GetComponentInChildren<UILabel>();
			if (noButton != null)
			{
				noButton.text = noButtonText;
			}

			return dlg;
		}

		//================================================================================
		// PROTECTED/PRIVATE METHODS
		//================================================================================

		private void OnApplicationPause(bool pause)
		{
			// Only a resume (pause == false) sets the flag. Pausing leaves it unchanged.
			if (pause == false)
			{
				_resumeCheck = true;
			}
		}

		private void Update()
		{
			if (_resumeCheck)
			{
				// While the flag is on, this runs three scene-wide name lookups every frame.
				// Relabelling happens only when a "StandardDialog(Clone)" object and both Yes/No
				// buttons exist.
				if (GameObject.Find("ButtonYes") && GameObject.Find("ButtonNo") && GameObject.Find("StandardDialog(Clone)"))
				{
					StandardDialog ticac = GameObject.Find("StandardDialog(Clone)").GetComponent<StandardDialog>();
					// Identifies the exit prompt by comparing the shown title with the text
					// UI.GetString returns for "exit_prompt_title". Dialogs with any other title
					// are left as they are.
					if (ticac.Title.label.text.Equals(UI.GetString("exit_prompt_title", new string[] { "Exit Game" })))
					{
						UILabel yesButton = GameObject.Find("ButtonYes").GetComponentInChildren<UILabel>();
						if (yesButton != null)
						{
							yesButton.text = UI.GetString("exit_prompt_button_exit", new string[] { "Exit" });
						}
						
						UILabel noButton = GameObject.Find("ButtonNo").GetComponentInChildren<UILabel>();
						if (noButton != null)
						{
							noButton.text = UI.GetString("exit_prompt_button_cancel", new string[] { "Cancel" });
						}
					}
				}
			}
		}

		public void OnYesTapped()
		{
			// The callback runs before Destroy, so it can still read the dialog's fields. The same
			// order holds in all four tap handlers.
			LangUtils.InvokeEvent(OnYes);

			Destroy();
		}

		public void OnNoTapped()
		{
			LangUtils.InvokeEvent(OnNo);

			Destroy();
		}

		public void OnOKTapped()
		{
			LangUtils.InvokeEvent(OnOk);

			Destroy();
		}

		public void OnCancelTapped()
		{
			LangUtils.InvokeEvent(OnCancel);

			Destroy();
		}
	}
}
