/*
 * Menu button that opens the Facebook login or invite prompt and keeps its icons and colour in
 * step with login state. It listens to two sources, login-state messages and the Facebook
 * feature-use event, and removes both subscriptions in OnDestroy. While a tutorial lock is active,
 * a click plays a hint instead. At most one prompt is kept open at a time. The login and invite
 * callbacks show a wait overlay until the plugin reports back, then close the prompt.
 */
using System.Collections.Generic;
using Zenmetor.Facebook;
using Zenmetor.Plugins.ASocial;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Facebook
{
	public class FacebookLoginButton : MonoBehaviour, Message.ISubscriber, MessageFBLoginStateChanged.ISubscriber
	{
		public Transform Icons;

		public UIButton Button;

		public UISprite InviteFriendsIcon;

		public Transform ImportantIcon;

		public Transform RewardIcon;

		public UIAnimationAutoPlay HintLoggedIn;

		public UIAnimationAutoPlay HintTutorial;

		private EventDelegate _loginButtonClick;

		private Color disabledColor;

		private Color normalColor;

		private bool _loginInitiated;

		private FacebookCallToActionDialog _facebookDialog;

		private void Awake()
		{
			// The delegate is kept in a field so the same instance can be removed from onClick in
			// OnDestroy.
			_loginButtonClick = new EventDelegate(OnLoginButtonClicked);
			Button.onClick.Add(_loginButtonClick);
			GameMessenger.Get<MessageFBLoginStateChanged>().Subscribe(this);
			// The colours the button starts with are saved so UpdateColor can switch between them
			// later.
			disabledColor = Button.disabledColor;
			normalColor = Button.defaultColor;
		}

		private void Start()
		{
			Env.fb.featureUseInfoUpdated += UpdateStatus;
			UpdateStatus();
		}

		private void OnEnable()
		{
			UpdateStatus();
		}

		private void Update()
		{
			UpdateColor();
		}

		private void OnDestroy()
		{
			Button.onClick.Remove(_loginButtonClick);
			GameMessenger.UnsubscribeFromAll(this);
			Env.fb.featureUseInfoUpdated -= UpdateStatus;
		}

		/// <summary>
		/// The wait overlay is shown or hidden only when _loginInitiated is set. InProgress shows
		/// it, any other state hides it and clears the flag.
		/// </summary>
		public void OnFBLoginStateChanged(LoginState state)
		{
			UpdateStatus();
			if (_loginInitiated)
			{
				if (state == LoginState.InProgress)
				{
					DialogWait.ShowModal();
					return;
				}
				DialogWait.HideModal();
				_loginInitiated = false;
			}
		}

		private void OnLoginButtonClicked()
		{
			if (IsTutorialActive())
			{
				ShowHintTutorial();
			}
			else if (IsLoginAvailable() && !(_facebookDialog != null))
			{
				if (IsLoggedIn())
				{
					_facebookDialog = FacebookCallToActionDialog.CreateWithInviteAction(Invite);
				}
				else
				{
					_facebookDialog = FacebookCallToActionDialog.CreateWithLoginAction(Login);
				}
			}
		}

		private bool IsLoginAvailable()
		{
			return !IsTutorialActive();
		}

		private bool IsTutorialActive()
		{
			return TutorialProps.FacebookLocked;
		}

		private bool IsLoggedIn()
		{
			return Zenmetor.Plugins.ASocial.Facebook.IsLoggedIn();
		}

		private void ShowHintTutorial()
		{
			HintTutorial.Play();
		}

		private void DestroyFBDialog()
		{
			if (_facebookDialog)
			{
				_facebookDialog.Destroy();
			}
			_facebookDialog = null;
		}

		private void Login()
		{
			Zenmetor.Plugins.ASocial.Facebook.Login();
			DialogWait.ShowModal();
			// The plugin callback is what hides the overlay and closes the prompt. Until it fires,
			// the wait overlay stays up.
			ASocial_Wrapper.Instance.AndroidGameServices.SetFacebookLoginCallBack(delegate
			{
				DialogWait.HideModal();
				DestroyFBDialog();
			});
		}

		private void Invite()
		{
			DialogWait.ShowModal();
			Debug.Log("YC -- facebook invite called");
			Dictionary<Zenmetor.Plugins.ASocial.Facebook.AppRequestType, string> formData = new Dictionary<Zenmetor.Plugins.ASocial.Facebook.AppRequestType, string>();
			formData[Zenmetor.Plugins.ASocial.Facebook.AppRequestType.Message] = Zenmetor.Localization.Strings.GetString("LID_INVITE_MESSAGE");
			// Both fields of the app request are filled before Request is called: a localized
			// message and a fixed data string.
			formData[Zenmetor.Plugins.ASocial.Facebook.AppRequestType.Data] = "data";
			Zenmetor.Plugins.ASocial.Facebook.Request(formData);
			ASocial_Wrapper.Instance.AndroidGameServices.SetFacebookInviteCallBack(delegate
			{
				DialogWait.HideModal();
				DestroyFBDialog();
			});
		}

		private void UpdateStatus()
		{
			// A missing Env.fb counts as login not allowed, which hides the whole button.
			bool loginAllowed = Env.fb != null && Env.fb.loginAllowed;
			if (loginAllowed)
			{
				// The important-icon badge stays lit while either the login or the invite feature
				// is still unused, and never during the tutorial lock.
				ImportantIcon.gameObject.SetActive(IsLoginAvailable() && (!Env.fb.loginFeatureUsed || !Env.fb.inviteFeatureUsed));
				SetLogged(IsLoggedIn());
				UpdateColor();
			}
			// Deactivating itself stops Update. OnEnable runs UpdateStatus again whenever the
			// object is reactivated.
			base.gameObject.SetActive(loginAllowed);
		}

		private void UpdateColor()
		{
			if (Env.fb != null && Env.fb.loginAllowed)
			{
				Color color = ((!IsLoginAvailable()) ? disabledColor : normalColor);
				// This runs every frame, so the colour is written only when it differs.
				if (Button.defaultColor != color)
				{
					Button.defaultColor = color;
				}
				Icons.gameObject.SetActive(IsLoginAvailable());
			}
		}

		private void SetLogged(bool value)
		{
			// The reward badge is shown only to logged-out players, and only if the play rules
			// define a login reward.
			RewardIcon.gameObject.SetActive(!value && Game.Server.PlayRulesFacebook.GetLoginReward(Env.play.rules) != null);
			InviteFriendsIcon.enabled = value;
		}
	}
}
