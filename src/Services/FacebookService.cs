/*
 * Adds game-specific configuration, server sync and dialog queuing to a base Facebook service.
 * Init reads Facebook settings from the game reference data and passes them to the base Init. When
 * login is allowed, it queues a sequence that waits until network communication is allowed and
 * then starts a poll. That poll fetches server messages into a cache and restarts a three-minute
 * real-time timer, so it repeats. StartUp hooks login-state broadcasting, the SDK-initialized
 * callback and the local-mail reward handler, and ShutDown stops the poll and removes the message
 * subscriptions and that mail handler. The Login and SendInvites overrides forward SDK results to
 * the game server and record feature use in PlayerPrefs.
 */
using Zenmetor.Facebook;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Facebook;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Services
{
	public class FacebookService : Zenmetor.Facebook.FacebookService, IService, Zenmetor.ContractKiller3.Message.ISubscriber, MessageFBLoginStateChanged.ISubscriber
	{
		#region Feature use info
        
		private const string LOGIN_REWARD_LOCAL_MAIL_SUBJ = "FBLOGINREWARD";
        public event Action featureUseInfoUpdated;
		public bool loginAllowed { get; private set; }
		/// <summary>
		/// Tutorial locks turn sharing off even when login is enabled.
		/// </summary>
		public bool sharingAllowed { get {return loginAllowed && !TutorialProps.FacebookLocked && !TutorialProps.AnyDialogsBlockedByTutorialInProgress; } }
		public bool userSharePreference 
		{
			// A missing key reads as 1, so the share preference stays on until the user turns it
			// off.
			get{ return PlayerPrefs.GetInt(PREFS_USER_SHARE_PREFERENCE_KEY, 1) != 0; }
			set{ PlayerPrefs.SetInt(PREFS_USER_SHARE_PREFERENCE_KEY, value ? 1 : 0); }
		}
		/// <summary>
		/// Only the presence of the key counts. The Update methods write 1 and ResetFeatureUseInfo
		/// deletes it.
		/// </summary>
		public bool loginFeatureUsed { get{ return PlayerPrefs.HasKey(PREFS_LOGIN_FEATURE_KEY); } }
		public bool inviteFeatureUsed { get{ return PlayerPrefs.HasKey(PREFS_INVITE_FEATURE_KEY); } }
		
        public string shareStoryLink { get; private set; }
        
        public ReadOnlyCollection<FacebookEDSMessage> CachedMessages
		{
			get
			{
				// Null until the first server response arrives, and again after
				// ResetCachedMessages, so callers must check for null.
				return (_cachedMessages == null) ? null : _cachedMessages.AsReadOnly();
			}
		}
		
        public void ResetCachedMessages()
        {
            if (_cachedMessages != null) _cachedMessages = null;
		}
        
        public void ResetFeatureUseInfo()
        {
            PlayerPrefs.DeleteKey(PREFS_LOGIN_FEATURE_KEY);
            PlayerPrefs.DeleteKey(PREFS_INVITE_FEATURE_KEY);
            featureUseInfoUpdated.InvokeEvent();
        }
        
        public void UpdateLoginFeatureUse()
        {
            PlayerPrefs.SetInt(PREFS_LOGIN_FEATURE_KEY, 1);
            featureUseInfoUpdated.InvokeEvent();
        }
        
        public void UpdateInviteFeatureUse()
        {
            PlayerPrefs.SetInt(PREFS_INVITE_FEATURE_KEY, 1);
            featureUseInfoUpdated.InvokeEvent();
        }
        
        public string GetAppID()
        {
            return fbAdapter.AppId;
        }
        #endregion 
        #region Public methods
		private List<string> _readPermissions = new List<string>();
		private List<string> _writePermissions = new List<string>();
		private List<string> _userFields = new List<string>();
		private List<FacebookEDSMessage> _cachedMessages = null;
		private bool _initialized;
		private string _appNamespace;
		/// <summary>
		/// Counts 180 real-time seconds. Its OnFinish is hooked to OnFbUpdateAction, which restarts
		/// it, and this forms the repeating poll.
		/// </summary>
		private GameAction _fbUpdateAction = new ActionDelayRealtimeSec(FB_UPDATE_CMD_TIMEOUT);
		private const float FB_UPDATE_CMD_TIMEOUT = 60 * 3f;
		private const string FACEBOOK_USER_FIELDS_COMMON_REF_PARAM = "facebook_user_fields";
		private const string FACEBOOK_ENABLED_COMMON_REF_PARAM = "facebook_enabled";
		private const string FACEBOOK_APP_NAMESPACE_COMMON_REF_PARAM = "facebook_app_namespace";
		private const string FACEBOOK_READ_PERMISSIONS_COMMON_REF_PARAM = "facebook_read_permissions";
		private const string FACEBOOK_WRITE_PERMISSIONS_COMMON_REF_PARAM = "facebook_write_permissions";
		private const string FACEBOOK_SHARE_STORY_LINK_REF_PARAM = "facebook_share_story_link";
		private const string PREFS_LOGIN_FEATURE_KEY = "com.zenmetor.ck3.facebook_login_feature_used";
		private const string PREFS_INVITE_FEATURE_KEY = "com.zenmetor.ck3.facebook_invite_feature_used";
		private const string PREFS_USER_SHARE_PREFERENCE_KEY = "com.zenmetor.ck3.facebook_user_share_preference";
		
		public FacebookService(IFacebookAdapter adapter) : base(adapter) { }
		
		public SrvState srvState { get; set; }
		
		public void Init()
		{
			_readPermissions.Clear();
			_writePermissions.Clear();
			_userFields.Clear();
			
			// Defaults to false, so a missing parameter keeps login disabled.
			loginAllowed = RefUtils.GetBoolOrDefault(Env.play.reference, FACEBOOK_ENABLED_COMMON_REF_PARAM, false);
			
			_appNamespace = RefUtils.GetStringOrDefault(Env.play.reference, FACEBOOK_APP_NAMESPACE_COMMON_REF_PARAM, null);
			// Login also needs a non-empty app namespace. The base Init below still runs when it
			// is missing.
			if (string.IsNullOrEmpty(_appNamespace))
			{
				loginAllowed = false;
			}
			
			var stringVal = RefUtils.GetStringOrDefault(Env.play.reference, FACEBOOK_READ_PERMISSIONS_COMMON_REF_PARAM, null);
			if (!string.IsNullOrEmpty(stringVal))
			{
				// Split(',') keeps spaces and empty entries, so "a, b" yields "a" and " b".
				_readPermissions.AddCollection(stringVal.Split(','));
			}

			stringVal = RefUtils.GetStringOrDefault(Env.play.reference, FACEBOOK_WRITE_PERMISSIONS_COMMON_REF_PARAM, null);
			// Write permissions are required: a missing or empty value disables login. Read
			// permissions and user fields are optional.
			if (string.IsNullOrEmpty(stringVal))
			{
				loginAllowed = false;
			}
			else
			{
				_writePermissions.AddCollection(stringVal.Split(','));
			}

			var userFields = RefUtils.GetStringOrDefault(Env.play.reference, FACEBOOK_USER_FIELDS_COMMON_REF_PARAM, null);
			if (!string.IsNullOrEmpty(userFields))
			{
				_userFields.AddCollection(userFields.Split(','));
			}
            
			shareStoryLink = RefUtils.GetStringOrDefault(Env.play.reference, FACEBOOK_SHARE_STORY_LINK_REF_PARAM, null);
			
			Init(_appNamespace, _readPermissions, _writePermissions, _userFields);
			
			if (loginAllowed)
			{
				_fbUpdateAction.OnFinish += OnFbUpdateAction;
				
				// The first poll runs as soon as the network is allowed instead of after three
				// minutes. Later polls come from the timer's OnFinish.
				var updateSeq = new ActionSequence(new ActionTrigger(() => Env.play.NetworkCommunicationAllowed), 
					new ActionCall(() => OnFbUpdateAction(_fbUpdateAction)));
				
				GameMessenger.Get<MessageFBLoginStateChanged>().Subscribe(this);
				
				// The static queue is shared with NotifyServerAboutLogin.
				queue.Add(updateSeq);
				Start();
			}
		}
		
		public void StartUp()
		{
			srvState = SrvState.Running;
			// Rebroadcasts every SDK login-state change as a game message, which
			// OnFBLoginStateChanged receives through the subscription made in Init.
			loginStateChanged += (state) => GameMessenger.Get<MessageFBLoginStateChanged>().Send(state);
			initialized += OnFacebookInitialized;
            Env.localMail.RegisterMsgHandler(LOGIN_REWARD_LOCAL_MAIL_SUBJ, OnShowFbLoginReward);
        }
		
		public void ShutDown()
		{
			srvState = SrvState.Stoped;
			// Terminating first makes any pending OnFbUpdateAction call return early on the
			// Terminated state.
			_fbUpdateAction.Terminate();
			_fbUpdateAction.OnFinish -= OnFbUpdateAction;
			GameMessenger.UnsubscribeFromAll(this);
			Stop();
			Env.localMail.RemoveMsgHandler(LOGIN_REWARD_LOCAL_MAIL_SUBJ);
		}
		
		public void Update() { }
		
		public void DrawUnityGUI() { }

		public void OnApplicationPause(bool pause)
		{
		}
		
		public override void Login(Action<SDKError> onComplete)
		{
			base.Login(err =>
			{
				// Server login runs only when the SDK reports no error and the player is fully
				// logged in. Otherwise the SDK error, possibly null, goes straight to the caller.
				if (err == null && Env.fb.isFullyLoggedIn)
				{
					Env.play.FBLogin(resp =>
					{
						// Feature use is recorded only on "OK". The caller always receives the SDK
						// error, whatever the server answered.
						if (resp.result == "OK")
							UpdateLoginFeatureUse();
						
						onComplete.InvokeEvent(err);
					});
				}
				else
				{
					onComplete.InvokeEvent(err);
				}
			});
		}
		
		public override void SendInvites(string message, Action<SDKError, List<string>> onComplete)
		{
			base.SendInvites(message, (err, ids) =>
			{
				if (err == null)
				{
					Env.play.FBInvite(ids, resp =>
					{
						// Unlike Login, a server failure here is turned into an SDKError, so the
						// caller sees it.
						if (resp.result != "OK")
						{
							err = SDKError.CreateUnknownError(string.Format("Failed to send invite on server: {0}", resp.result));
						}
						else
						{
							UpdateInviteFeatureUse();
						}

						onComplete.InvokeEvent(err, ids);
					});
				}
				else
				{
					onComplete.InvokeEvent(err, ids);
				}
			});
		}
		
		public void ShareWithDialog(Story story, Action<bool> onComplete)
		{
			// Dialog creation is deferred until the queue's trigger allows it.
			ShowDialogWhenAvailable(() => FacebookShareStoryDialog.Create(story, onComplete));
		}
        
        public void ShowLoginRewardDialog(string rewardId)
        {
            // Routed through local mail so that OnShowFbLoginReward, registered in StartUp, shows
            // the dialog.
            Env.localMail.AddMsg(LOGIN_REWARD_LOCAL_MAIL_SUBJ, rewardId);
        }
		#endregion
		#region Private methods
		public static GameActionQueue queue = new GameActionQueue();
		private static GameActionQueue _dialogsQueue = new GameActionQueue();
		private static GameActionQueue _mainScreenDialogsQueue = new GameActionQueue();

		private void ShowDialogOnMainScreen(Action showDialogAction)
		{
			_mainScreenDialogsQueue.Add(new ActionTrigger(() => ScreensManager.Exists()));
			_mainScreenDialogsQueue.Add(new ActionCall(showDialogAction));
		}

		private void ShowDialogWhenAvailable(Action showDialogAction)
		{
			// && binds tighter than ||, so the dialog shows when screens exist, or when a gameplay
			// controller is present but gameplay is inactive.
			_dialogsQueue.Add(new ActionTrigger(() => ScreensManager.Exists() || GameplayController.Present && !GameplayController.isGameplayActive));
			_dialogsQueue.Add(new ActionCall(showDialogAction));
		}
		
		private void OnFacebookInitialized()
		{
			_initialized = true;
            // The app is activated on every SDK initialization. The queue is started only when
            // configuration allowed login.
            fbAdapter.ActivateApp();
			if (loginAllowed)
			{	
				Start();
			}
		}

		private void OnFbUpdateAction(GameAction action)
		{
			if (action.actionState == ActionState.Terminated)
				return;
			
			// When not ready, the timer is restarted so the check repeats 180 seconds later
			// without a server request.
			if (!Env.play.NetworkCommunicationAllowed || !loginAllowed || !loggedIn)
			{
				_fbUpdateAction.Restart();
				return;
			}
			
			// Clearing before the request keeps CachedMessages null while the request is in
			// flight.
			ResetCachedMessages();
			Env.play.FBUpdate(resp =>
			{
				_cachedMessages = resp.messages;
				
				// The next poll is timed from the response, not from the request.
				_fbUpdateAction.Restart();
			});
		}
		
		private void HideCallback(bool isGameShown)
		{
		}
		
		private void NotifyServerAboutLogin()
		{
			// Waits until the play environment, its rules and game state all exist before
			// contacting the server.
			var waitForInitAction = new ActionTrigger(() => Env.play != null && Env.play.rules != null && Env.play.rules.gameState != null);
			waitForInitAction.OnFinish += action =>
				{
					// After server login, a poll runs at once, and its callback restarts the
					// timer.
					Env.play.FBLogin(resp => OnFbUpdateAction(_fbUpdateAction));
                };
			queue.Add(waitForInitAction);
		}

		/// <summary>
		/// Starts at the enum's default value.
		/// </summary>
		LoginState _prevState;

        public void OnFBLoginStateChanged(LoginState state)
		{
			// Only the LoggedInViaSdk → LoggedIn transition notifies the server. A direct
			// LoggedOut → LoggedIn transition does not.
			if (_prevState == LoginState.LoggedInViaSdk && state == LoginState.LoggedIn)
			{
				NotifyServerAboutLogin();
			}
			
			_prevState = state;
		}
        
        void OnShowFbLoginReward(Zenmetor.LocalMail.Message msg, Action onRead)
        {
            // An empty body or an unknown store item marks the mail read without showing any
            // dialog.
            var isFail = string.IsNullOrEmpty(msg.body) || Env.play.reference.Find<StoreItemRef>(msg.body) == null;
            if (isFail) 
            {
                onRead.InvokeEvent();
                return;
            }
			FacebookRewardDialog.CreateWithAnonymousReward(msg.body, onRead);
        }
		#endregion
	}
}
