/*
 * Modal prompt that asks the player to log in to Facebook or to invite friends, then runs a
 * caller-supplied action. Each factory loads the same prefab, sets its three labels from localized
 * keys and stores the callback before Init. The action runs only when the device has network
 * access. After one tap, whether or not it ran, the callback is cleared.
 */
using System;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Facebook
{
	public class FacebookCallToActionDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/Facebook/FacebookCallToActionDialog";

		public LabelLocalization message;

		public LabelLocalization title;

		public LabelLocalization buttonAction;

		private Action _onActionButtonTapped;

		/// <summary>
		/// Login-flavoured variant. The callback must be stored before Init, because a tap can only
		/// reach it once the dialog is shown.
		/// </summary>
		public static FacebookCallToActionDialog CreateWithLoginAction(Action onActionButtonTapped)
		{
			FacebookCallToActionDialog facebookCallToActionDialog = ModalDialog.CreateFrom(RESOURCE_PATH) as FacebookCallToActionDialog;
			facebookCallToActionDialog.title.nonLocalizedText = Strings.GetString("LID_FACEBOOK_LOGIN_FEATURE_TITLE");
			facebookCallToActionDialog.message.nonLocalizedText = Strings.GetString("LID_FACEBOOK_LOGIN_FEATURE_DESCRIPTION");
			facebookCallToActionDialog.buttonAction.nonLocalizedText = Strings.GetString("LID_FACEBOOK_LOGIN_BUTTON");
			facebookCallToActionDialog._onActionButtonTapped = onActionButtonTapped;
			facebookCallToActionDialog.Init();
			return facebookCallToActionDialog;
		}

		/// <summary>
		/// Invite-flavoured variant. It differs from the login one only in its three localization
		/// keys.
		/// </summary>
		public static FacebookCallToActionDialog CreateWithInviteAction(Action onActionButtonTapped)
		{
			FacebookCallToActionDialog facebookCallToActionDialog = ModalDialog.CreateFrom(RESOURCE_PATH) as FacebookCallToActionDialog;
			facebookCallToActionDialog.title.nonLocalizedText = Strings.GetString("INVITE_ACTION_TITLE_LID");
			facebookCallToActionDialog.message.nonLocalizedText = Strings.GetString("INVITE_ACTION_DESCRIPTION_LID");
			facebookCallToActionDialog.buttonAction.nonLocalizedText = Strings.GetString("INVITE_ACTION_BUTTON_LID");
			facebookCallToActionDialog._onActionButtonTapped = onActionButtonTapped;
			facebookCallToActionDialog.Init();
			return facebookCallToActionDialog;
		}

		public void OnCloseTapped()
		{
			Destroy();
		}

		/// <summary>
		/// The dialog is not closed here. The callback's owner decides when to destroy it.
		/// </summary>
		public void OnActionButtonTapped()
		{
			if (AJavaTools.Internet.GetNetworkReachability() == NetworkReachability.NotReachable)
			{
				StandardDialog.CreateOK(Strings.GetParticularString("Dialog caption for network error", "NETWORK ERROR"), Strings.GetParticularString("Dialog message for network error", "NETWORK ERROR HAS OCCURRED. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN"));
				Debug.Log("SEM: No network popup");
			}
			else
			{
				LangUtils.InvokeEvent(_onActionButtonTapped);
			}
			// Clearing it even after the offline error means a second tap does nothing, so the
			// callback can run at most once per dialog.
			_onActionButtonTapped = null;
		}
	}
}
