/*
 * Wraps an IFacebookAdapter and tracks a login state and the current credentials. Login, profile
 * fetch, relogin and write-permission work runs as actions on a GameActionQueue. The constructor
 * builds the queue, hooks its completion handler and starts SDK init. When the SDK reports ready,
 * OnFacebookInitialized fires the pending initialized subscribers once and then derives the login
 * state from the SDK. Finished actions, including ones nested in an ActionSequence, return through
 * OnQueueActionCompleted, which is the only place queued work updates credentials and state. Start
 * queues a profile fetch when only the SDK login is known, and Stop clears the queue.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Facebook;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.Localization;
using LitJson;

namespace Zenmetor.Facebook
{
    public class FacebookService : IFacebookService
    {
        /// <summary>
        /// These default to empty lists. Init replaces them with the caller's own list objects
        /// rather than copies, so later edits to those lists show through the read-only properties.
        /// </summary>
        private List<string> _readPermissions = new List<string>();
        private List<string> _writePermissions = new List<string>();
        private List<string> _userFields = new List<string>();

        /// <summary>
        /// Holds initialized subscribers that arrived before SDK init. It is invoked once and then
        /// cleared in OnFacebookInitialized.
        /// </summary>
        private Action _initializedEvent;
        private bool _initialized;
        private string _appNamespace;
        private LoginState _loginState;

        public class Logger : LoggerSingleton<FacebookService.Logger>
        {
            public Logger()
            {
                LoggerSingleton<FacebookService.Logger>.SetLoggerName("GlobalLogger.FacebookService");
            }
        }

        //Adapter to SDK
        public IFacebookAdapter fbAdapter { get; private set; }

        public bool isFullyLoggedIn { get { return loginState == LoginState.LoggedIn; } }

        /// <summary>
        /// Relies on the declared order of LoginState: any state at or above LoggedInViaSdk counts
        /// as logged in.
        /// </summary>
        public bool loggedIn { get { return loginState >= LoginState.LoggedInViaSdk; } }

        public Credentials credentials { get; private set; }

        public LoginState loginState { get { return _loginState; } }

        /// <summary>
        /// A handler added after init has completed runs immediately and synchronously and is never
        /// stored. Removing a handler therefore only affects handlers that are still waiting.
        /// </summary>
        public event System.Action initialized
        {
            add
            {
                if (_initialized)
                {
                    value();
                }
                else
                {
                    _initializedEvent += value;
                }
            }
            remove
            {
                _initializedEvent -= value;
            }
        }

        event System.Action<LoginState> _loginStateChanged;
        public event System.Action<LoginState> loginStateChanged
        {
            // Synchronized add and remove lock on this instance, so concurrent subscriptions do
            // not lose handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _loginStateChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _loginStateChanged -= value; }
        }

        event System.Action<SDKError> _errorReported;
        public event System.Action<SDKError> errorReported
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _errorReported += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _errorReported -= value; }
        }

        public GameActionQueue queue { get; private set; }

        public ReadOnlyCollection<string> readPermissions { get { return _readPermissions.AsReadOnly(); } }

        public ReadOnlyCollection<string> writePermissions { get { return _writePermissions.AsReadOnly(); } }

        public ReadOnlyCollection<string> userFields { get { return _userFields.AsReadOnly(); } }

        /// <summary>
        /// The queue and its completion handler are set up before InitAPI, so they are in place for
        /// any adapter callback. Credentials start empty, never null.
        /// </summary>
        public FacebookService(IFacebookAdapter adapter)
        {
            fbAdapter = adapter;
            queue = new GameActionQueue();
            queue.actionCompleted += OnQueueActionCompleted;
            credentials = new Credentials();
            InitAPI();
        }

        /// <summary>
        /// Throws if a login is already running. If the user is already fully logged in,
        /// onComplete(null) is called at once and nothing is queued. Otherwise the state becomes
        /// InProgress and a relogin action with no inner action is queued. The state then changes
        /// again only when that work finishes in OnQueueActionCompleted.
        /// </summary>
        public virtual void Login(Action<SDKError> onComplete)
        {
            if (loginState == LoginState.InProgress)
            {
                throw new InvalidOperationException("Login operation is already in progress");
            }

            if (isFullyLoggedIn && onComplete != null)
            {
                onComplete(null);
            }


            if (!isFullyLoggedIn && loginState != LoginState.InProgress)
            {
                SetLoginState(LoginState.InProgress);
                RequireFullAuth(null, onComplete);
            }
        }

        /// <summary>
        /// Logout sets the state to Undefined rather than LoggedOut, and raises loginStateChanged
        /// if the state was different.
        /// </summary>
        public virtual void Logout()
        {
            fbAdapter.Logout();
            credentials = new Credentials();
            SetLoginState(LoginState.Undefined);
        }

        /// <summary>
        /// The invite is passed as the inner action of a relogin. invitedIds is read when the
        /// callback runs, after the action has completed or failed.
        /// </summary>
        public virtual void SendInvites(string message, Action<SDKError, List<string>> onComplete)
        {
            SendInvitesAction invite = new SendInvitesAction(this, message);

            RequireFullAuth(invite, (err) =>
            {
                if (onComplete != null)
                {
                    onComplete(err, invite.invitedIds);
                };
            });
        }

        public virtual void SetLoginStateBasedOnSDKInfo()
        {
            SetLoginState(fbAdapter.IsLoggedIn ? LoginState.LoggedInViaSdk : LoginState.LoggedOut);
            // Credentials built here carry only the adapter's id and token. They have no name and
            // no permissions, and allFields is an empty JsonData.
            credentials = fbAdapter.IsLoggedIn ? new Credentials(fbAdapter.UserId, fbAdapter.AccessToken) : new Credentials();
        }


        /// <summary>
        /// Share does not use the adapter or the queue; it calls the ASocial plugin directly.
        /// onComplete is always called synchronously. When there is no network, a dialog is shown
        /// and a network error is returned. When the plugin is not logged in, a plugin login is
        /// started and an error is returned without posting, so the caller must share again after
        /// logging in.
        /// </summary>
        public virtual void Share(Story story, Action<SDKError> onComplete)
        {
            SDKError er = null;


            if (AJavaTools.Internet.GetNetworkReachability() == UnityEngine.NetworkReachability.NotReachable)
            {
                StandardDialog.CreateOK(
                    Strings.GetParticularString("Dialog caption for network error", "NETWORK ERROR"),
                    Strings.GetParticularString("Dialog message for network error", "NETWORK ERROR HAS OCCURRED. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN"));
                UnityEngine.Debug.Log("SEM: No network popup");

                er = SDKError.CreateNetworkError();
            }
            else
            {
                if (Zenmetor.Plugins.ASocial.Facebook.IsLoggedIn())
                {
                    ASocial_Wrapper.Instance.AndroidGameServices.PostToFacebook(story);
                    er = null;
                }
                else
                {
                    Zenmetor.Plugins.ASocial.Facebook.Login();
                    er = SDKError.CreateNetworkError("Not loggin");
                }   
            }
            
            if (onComplete != null)
            {
                onComplete(er);
            }
         }

        public virtual void ReportError(SDKError err)
        {
            // Raising the event does nothing when no handler is subscribed.
            if (_errorReported != null)
            {
                _errorReported(err);
            }
        }

        public virtual void ResetCredentials()
        {
            credentials = new Credentials();
        }

        /// <summary>
        /// Initialize FacebookService with app namespace, permissions and user fields.
        /// </summary>
        public void Init(string appNamespace, List<string> readPermissions, List<string> writePermissions, List<string> userFields = null)
        {
            // A null argument leaves the matching current list unchanged. The app namespace is
            // always overwritten, even with null.
            _appNamespace = appNamespace;

            if (userFields != null)
            {
                _userFields = userFields;
            }

            if (readPermissions != null)
            {
                _readPermissions = readPermissions;
            }

            if (writePermissions != null)
            {
                _writePermissions = writePermissions;
            }
        }

        public void Start()
        {
            // Only the LoggedInViaSdk state triggers a profile fetch. In every other state Start
            // does nothing.
            if (loginState == LoginState.LoggedInViaSdk)
            {
                GetUserInfo();
            }
        }

        public void Stop()
        {
            queue.Clear();
        }

        private void InitAPI()
        {
            fbAdapter.Init(OnFacebookInitialized, HideCallback);
        }

        private void GetUserInfo()
        {
            GetUserInfoAction userInfoAction = new GetUserInfoAction(this);
            queue.Add(userInfoAction);
        }

        private void SetLoginState(LoginState state)
        {
            // The event fires only on a real change, and only after the field has been updated, so
            // handlers that read loginState see the new value.
            bool changed = state != _loginState;
            _loginState = state;

            if (changed && _loginStateChanged != null)
            {
                _loginStateChanged(state);
            }
        }

        /// <summary>
        /// Try to get user info and if axpired start relogin
        /// </summary>
        private void RequireFullAuth(BaseFacebookAction action, Action<SDKError> onComplete)
        {
            // The action may be null, as when called from Login. The relogin action then only
            // checks or restores authentication before calling onComplete.
            ReloginOnAuthErrorAction relogin = new ReloginOnAuthErrorAction(this, action, onComplete);
            queue.Add(relogin);
        }

        private void RequireWritePermissions(BaseFacebookAction action, Action<SDKError> onComplete)
        {
            RequireWritePermissionsAction requestWritePermissions = new RequireWritePermissionsAction(this, action, onComplete);
            queue.Add(requestWritePermissions);
        }

        private void OnQueueActionCompleted(GameAction action)
        {
            ActionSequence sequence = action as ActionSequence;
            if (sequence != null)
            {
                // Only finished children are handled, each through the same method, so sequences
                // nested inside sequences are walked recursively. The sequence itself triggers
                // nothing more.
                foreach (var subAction in sequence.childActions)
                {
                    if (subAction.actionState == ActionState.Finished)
                    {
                        OnQueueActionCompleted(subAction);
                    }
                }
                return;
            }

            LoginViaSDKAction loginAction = action as LoginViaSDKAction;
            if (loginAction != null)
            {
                // This SDK-based update also replaces the credentials with id/token-only ones. On
                // success they are then overwritten with the action's credentials. On failure the
                // state is forced to Undefined whatever the SDK reported.
                if (!isFullyLoggedIn)
                {
                    SetLoginStateBasedOnSDKInfo();
                }

                // A successful login here leaves the state at LoggedInViaSdk at best. LoggedIn is
                // reached only through a successful GetUserInfoAction.
                if (loginAction.success)
                {
                    credentials = loginAction.credentials;
                }
                else
                {
                    ResetCredentials();
                    SetLoginState(LoginState.Undefined);
                }

                return;
            }

            GetUserInfoAction infoAction = action as GetUserInfoAction;

            if (infoAction != null && action != null)
            {
                // A successful profile fetch is the one path that sets LoggedIn, using the
                // credentials parsed from the profile.
                if (infoAction.success)
                {
                    credentials = infoAction.credentials;
                    SetLoginState(LoginState.LoggedIn);
                    return;
                }

                // When a relogin is needed, the state becomes Expired and the existing credentials
                // are left as they were. Any other error falls back to the SDK's state and
                // id/token credentials.
                if (infoAction.error.isReloginRequired)
                {
                    SetLoginState(LoginState.Expired);
                    return;
                }
                else
                {
                    SetLoginStateBasedOnSDKInfo();
                }
            }
        }

        /// <summary>
        /// Method is called after initialization of FB SDK
        /// This function is necessary to set sequence in which init event and standart status information is set
        /// </summary>
        private void OnFacebookInitialized()
        {
            // The flag is set before the handlers run, so a handler that subscribes from inside
            // this call is invoked at once instead of being queued. The list is cleared afterwards
            // so no handler fires twice, and the handlers run before the login state is derived
            // from the SDK.
            _initialized = true;

            if (_initializedEvent != null)
            {
                _initializedEvent();
                _initializedEvent = null;
            }

            SetLoginStateBasedOnSDKInfo();
        }

        /// <summary>
        /// Fb callback
        /// </summary>
        private void HideCallback(bool isGameShown)
        {
        }
    }
}
