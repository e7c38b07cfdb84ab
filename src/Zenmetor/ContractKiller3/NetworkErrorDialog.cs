/*
 * Shows a network error modal. Create logs the error code to analytics and as a breadcrumb, loads
 * the prefab, turns on the buttons for the given ErrorDialogType and wires the single action to
 * the matching callback. It then fills the texts, registers the dialog and hides the loading
 * screen. The retry, restart and close taps run their callback, then OnDestroy, then remove the
 * dialog, while the update, details, forum and help taps leave it open.
 */
using UnityEngine;
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class NetworkErrorDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/NetworkErrorDialog";
	
		public LabelLocalization	Title;
		public LabelLocalization	Message;
		public LabelLocalization	MessageErrorCode;
		public GameObject 			RetryButton;
		public GameObject 			RestartButton;
		public GameObject 			UpdateButton;
		public GameObject 			OkButton;
		public GameObject 			ForumButton;
		public GameObject 			HelpShiftButton;
		public GameObject 			CloseButton;
		public GameObject 			DetailsButton;

		[HideInInspector]
		public System.Action 		OnRetry;
		
		[HideInInspector]
		public System.Action 		OnRestart;
		
		[HideInInspector]
		public System.Action 		OnClose;
		
		[HideInInspector]
		public System.Action		OnUpdate;
		
		/// <summary>
		/// Invoked by OnRetryTapped, OnRestartTapped and OnCloseTapped after their own callback and
		/// just before the dialog is destroyed.
		/// </summary>
		[HideInInspector]
		public System.Action		OnDestroy;
		
		private string _details;
		
		public static NetworkErrorDialog Create(string title, string message, ErrorDialogType type, string errorCode, System.Action action)
		{
			Env.gameAnalytics.APP__NETWORK_ERROR(errorCode);
			string breadcrumb = string.Format("network_error_dialog_{0}_{1}", type, errorCode);
			Env.crittercism.LeaveBreadcrumb(breadcrumb);
			
			NetworkErrorDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as NetworkErrorDialog;
			
			// The action goes to exactly one callback chosen by the type. PlayerBanned reuses
			// OnRestart, and NoButtons keeps no reference to the action.
			switch(type)
			{
				case ErrorDialogType.RetryOrClose:
				{
					dialog.OnRetry = action;
					dialog.RetryButton.SetActive(true);
					dialog.CloseButton.SetActive(true);
					break;
				}
				
				case ErrorDialogType.Retry:
				{
					dialog.OnRetry = action;
					dialog.RetryButton.SetActive(true);
					break;
				}
				
				case ErrorDialogType.Restart:
				{
					dialog.OnRestart = action;
					dialog.RestartButton.SetActive(true);
					break;
				}
				
				case ErrorDialogType.Update:
				{
					dialog.OnUpdate = action;
					dialog.UpdateButton.SetActive(true);
					break;
				}
				
				case ErrorDialogType.Close:
				{
					dialog.OnClose = action;
					dialog.OkButton.SetActive(true);
					break;
				}
				
				case ErrorDialogType.PlayerBanned:
				{
					dialog.OnRestart = action;
					dialog.DetailsButton.SetActive(false);
					dialog.ForumButton.SetActive(true);
					dialog.RestartButton.SetActive(true);
					dialog.HelpShiftButton.SetActive(true);
					break;
				}
				
				case ErrorDialogType.NoButtons:
					break;
			}
			
			dialog.Title.nonLocalizedText = title;
			dialog.Message.nonLocalizedText = message;

			if (!string.IsNullOrEmpty(errorCode))
			{
				// For person translating:
				// This is a format "ERROR CODE: {0}"
				// Please, don't replace the "{0}", but you might move it in your string if necessary.
				// This will ensure the right formatting on iOS and Android
				string errorCodeMessage = Strings.GetParticularString("Error message","ERROR CODE");
				// Without a {0} placeholder, the code goes on its own line. For example, "ERROR
				// CODE" with code 42 gives "ERROR CODE\n42", while "ERROR CODE: {0}" gives "ERROR
				// CODE: 42". The message parameter only serves as scratch here, since Message was
				// already set above.
				if (!errorCodeMessage.Contains("{0}"))
				{
					message = string.Format("{0}\n{1}", errorCodeMessage, errorCode);
				}
				else
				{
					message = string.Format(errorCodeMessage, errorCode);
				}
				
				dialog.MessageErrorCode.nonLocalizedText = message;
			}
			else
			{
				dialog.MessageErrorCode.nonLocalizedText = string.Empty;
			}

			dialog.Init();

			// We need to hide the initializing backgrounds because maybe it will be disabled for any reason
			LoadingScreen.HideImmediately();

	        // DetailsButton is switched off after setup for every dialog type.
	        dialog.DetailsButton.SetActive(false);

			return dialog;
		}

		public static NetworkErrorDialog Create(string title, string message, ErrorDialogType type, string errorCode, System.Action action, string details)
		{
			NetworkErrorDialog dialog = Create(title, message, type, errorCode, action);

			// Currently disabled
			return dialog;
		}
		
		public void OnRetryTapped()
		{
			// The boot loading screen is shown before the retry callback runs, and only while the
			// GameStarted flag is not yet set.
			if (!Env.flags.Has(EnvFlags.GameStarted))
			{
				LoadingScreen.ShowBootLoading();
			}
			
			if (OnRetry != null)
			{
				OnRetry();
			}
			
			if (OnDestroy != null)
			{
				OnDestroy();
			}
			
			// ModalDialogContent.Destroy removes the dialog through its parent, or destroys this
			// object directly if it has no parent.
			Destroy();
		}
		
		public void OnRestartTapped()
		{
			if (OnRestart != null)
			{
				OnRestart();
			}
			
			if (OnDestroy != null)
			{
				OnDestroy();
			}
			
			Destroy();
		}
		
		public void OnCloseTapped()
		{
			if (OnClose != null)
			{
				OnClose();
			}
			
			if (OnDestroy != null)
			{
				OnDestroy();
			}
			
			Destroy();
		}
		
		public void OnUpdateTapped()
		{
			// The update tap neither calls OnDestroy nor destroys the dialog, so it stays on
			// screen.
			if (OnUpdate != null)
			{
				OnUpdate();
			}
		}
		
		public void OnDetailsTapped()
		{
			ScrollableDialog.Create(Strings.GetString("ERROR DETAILS"), _details);
		}
	
		public void OnForumTapped()
		{
			// The forum address is read from the reference data under the url_forums key.
			string url = RefUtils.GetString(Env.play.reference, "url_forums");
			Application.OpenURL(url);
		}
	
		public void OnHelpShiftTapped()
		{
			ACS_Wrapper.Instance.LaunchCustomerCare();
		}
	}
}
