/*
 * Manages the session with a singleton network client: setup, connection, authentication,
 * reconnection, leaderboards and custom server messages. Initialize registers log, disconnect and
 * exception handlers plus a heartbeat hook that feeds server time. Connect opens the client, and
 * once it is connected Authenticate runs an Authentication operation after a one-second realtime
 * delay. Success sets the CONNECTION_ESTABLISHED flag, while failure clears it and calls Restart,
 * which re-initialises and connects again. Disconnects either raise a duplicate-player error or
 * call Connect, and exceptions restart. Update pumps the client only while the service is Running.
 * TelbeToOffline turns setup, pumping and messaging into no-ops and reports authentication as
 * successful.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;
using zenmetor;
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.AOps;

using Debug = UnityEngine.Debug;

namespace Services
{
    public class TelbeTo : Service
    {
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("GlobalLogger.TelbeTo");
            }
        }

        /// <summary>
        /// Held in the state field. It is set only by a successful Authentication and cleared at
        /// every Connect and on authentication failure.
        /// </summary>
        [Flags]
        public enum State
        {
            /// <summary>
            /// telbeTo flag: connection to server established
            /// </summary>
            CONNECTION_ESTABLISHED = 1 << 0
        }
        public const string TELBETO_REGISTER_KEY = "TelbeTo.Registered";

        /// <summary>
        /// Seconds of realtime that ResetUser keeps pumping the client before giving up.
        /// </summary>
        private const float timeoutS = 5f;
        public FlagsWrapper<State> state = new FlagsWrapper<State>();

        public Action OnTelbeToDisconnect;
        public Action<Exception, List<StackFrame>> OnTelbeToException;

        string cgsServerCode;
        string edgeDistribtorUri;

        /// <summary>
        /// Null until the first heartbeat arrives after Initialize.
        /// </summary>
        public DateTime? lastHeartBeatTime { get; private set; }

        /// <summary>
        /// The pending authentication sequence, or null when none is running. Authenticate uses it
        /// to terminate a previous attempt.
        /// </summary>
        ActionSequence authenticationOpp;

        public TelbeTo()
        {
        }

        /// <summary>
        /// Stores the server code and URI for later calls; Restart reuses the stored URI.
        /// </summary>
        public virtual void Initialize(string cgsServerCode, string gameCode, string edgeDistribtorUri)
        {
			if (Env.crittercism != null)
			{
				Env.crittercism.LeaveBreadcrumb( "telbeto_init" );
			}
            this.cgsServerCode = cgsServerCode;
            this.edgeDistribtorUri = edgeDistribtorUri;
            Debug.Log("DDD: TelbeTo Initialize store " + Env.ids.telbetoStore);

            zenmetor.Telbeto.Telbeto.Instance.loginType = zenmetor.Telbeto.LoginType.NONE;
            zenmetor.Telbeto.Telbeto.Instance.InitTelbeto(gameCode, Env.fbWrapper, Handle_TelbetoLogMessage, Handle_TelbetoDisconnect, Handle_TelbetoException, edgeDistribtorUri, Env.ids.telbetoStore);
            
            // Every heartbeat records its time and forwards it to the server-time service.
            TelbetoClient.Instance.OnUtcHeartbeat += (DateTime currentTime) =>
            {
				lastHeartBeatTime = currentTime;
				Env.serverTime.UpdateServerTime( currentTime );
            };
        }

        /// <summary>
        /// The timeout parameter is not passed on to Login.
        /// </summary>
        public virtual void AttemptAuthentication(Action<bool> Handle_AuthenticationResult, float timeout)
        {
            LoginState loginState = zenmetor.Telbeto.Telbeto.Instance.Login ( (result) => {
				if(result)
				{
					GameMessenger.Get<MessageTelbeToConnected>().Send();
				}
				LangUtils.InvokeEvent(Handle_AuthenticationResult, result);
			});

            // Login reports its state immediately. For ALREADY_LOGGED_IN the result is true right
            // away, and MessageTelbeToConnected is not sent, since only the asynchronous callback
            // sends it.
            switch (loginState)
            {
                case LoginState.LOGIN_IN_PROGRESS:
                    // Do nothing. We will recieve a response when it is complete.
                    break;
                case LoginState.ALREADY_LOGGED_IN:
                    LangUtils.InvokeEvent(Handle_AuthenticationResult, true);
                    break;
                case LoginState.ERROR:
                    LangUtils.InvokeEvent(Handle_AuthenticationResult, false);
                    break;
            }
        }

        void Handle_TelbetoLogMessage(string messageText, LogLevel logLevel, int systemId) 
        {
            // Rely on C3 for logging since it unifies logging floodgates.
            switch (logLevel)
            {
                case LogLevel.LOG_LEVEL_DEBUG:
                    break;
                case LogLevel.LOG_LEVEL_ERROR:
                    break;
                case LogLevel.LOG_LEVEL_WARN:
                    break;
                case LogLevel.LOG_LEVEL_INFO:
                    break;
            }
        }

        /// <summary>
        /// Reached when the client disconnects. The two description checks decide whether the user
        /// sees a sign-in conflict and whether a reconnect follows.
        /// </summary>
        void Handle_TelbetoDisconnect(DisconnectReason reason, string description) 
        {	
			if (Env.crittercism != null)
			{
				Env.crittercism.LeaveBreadcrumb( "telbeto_disconnected" );
			}
            // Matches the two exact server phrases. The popup shows once, and the static flag then
            // suppresses it on later disconnects.
            if (description != null &&
                (description.Contains("Player is already logged in. Closing") || 
                description.Contains("Player is already present in system.")))
            {
                // Modal popping logic is complex. It pops when the user is no where near that UI state until exit and reenter.
                if (!CustomAndroidUtils.networkSignInErrorPopupShowing)
                {
                    Debug.LogError("DDD: TelbeTo.Handle_TelbetoDisconnect -> " + description);

                    // Shows a dialog once the game is loaded, and the account-conflict popup
                    // before that.
                    if (CustomAndroidUtils.isGameLoaded)
                    {
                        StandardDialog.CreateOK("User Already Signed In",
                            "User is already signed in from a different device.",
                            () => ASocial_Wrapper.Instance.AndroidGameServices.UserAlreadySignedInResolution());
                    }
                    else
                    {
                        EnvComponent.Instance.UserAccountConflictPopup();
                    }
                    CustomAndroidUtils.networkSignInErrorPopupShowing = true;
                }
            }

            // Subscribers are notified on every disconnect, before the reconnect decision.
            LangUtils.InvokeEvent(OnTelbeToDisconnect);
            // Uses shorter ordinal prefixes than the popup check. For example, "Player is already
            // logged in. Closing" matches both checks: the popup shows, a Restart-type error is
            // dispatched, and Connect is not called.
            if (description != null && description != "" &&
                (description.IndexOf("Player is already present", StringComparison.Ordinal) != -1 ||
                description.IndexOf("Player is already logged in", StringComparison.Ordinal) != -1))
            {
                NetworkErrorDesc desc = new NetworkErrorDesc();
                desc.caption = "Duplicate players";
                desc.message = "Player is already present";
                desc.dialogType = ErrorDialogType.Restart;
                desc.printoutUI = "Player is already present";

                Env.networkWatchdog.ErrorDispatch(desc);
            }
            else
            {
                // Any other or missing description reconnects directly.
                Connect();
            }
        }

        /// <summary>
        /// Subscribers see the exception first; then a full Restart re-initialises the client and
        /// connects.
        /// </summary>
        void Handle_TelbetoException (Exception ex, List<StackFrame> stackFrames)
		{
			if (Env.crittercism != null)
			{
				Env.crittercism.LeaveBreadcrumb( "telbeto_throws" );
			}
			
			LangUtils.InvokeEvent (OnTelbeToException, ex, stackFrames);
			ReConnect();
		}

        /// <summary>
        /// Think is called once per frame and only while the service is Running, so the client is
        /// not pumped in any other state.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (srvState == SrvState.Running)
            {
                zenmetor.Telbeto.Telbeto.Instance.Think();
            }
        }

        /// <summary>
        /// A timeOut of 0 selects the configured CGS operation timeout. The response callback is
        /// empty, so callers work with the returned message object.
        /// </summary>
        public virtual CustomGameServerMessageMessage SendCGSMessage(string requestBody, float timeOut)
        {
            return zenmetor.Telbeto.Telbeto.Instance.CustomGameServerMessage(
                requestBody,
                cgsServerCode,
                (msg) =>
            {
            },
                timeOut != 0 ? timeOut : Env.netflow.GetOperationTimeout( OperationCode.TelbeToCGSMessage ));
        }

        /// <summary>
        /// Returns immediately. The response reaches onResponse from the finished event of a
        /// one-second wait rather than directly.
        /// </summary>
        public virtual void GetLeaderboardEntriesByRankRange(string leaderboardTelbeToId, long from, long to, EntityType leaderboardType, Action<GetLeaderboardEntriesByRankRangeMessage> onResponse)
        {
            zenmetor.Telbeto.Telbeto.Instance.GetLeaderboardEntriesByRankRange(
                leaderboardTelbeToId,
                from, to,
                leaderboardType,
                (msg) =>
                {
                    // Give some time to the user before call onResponse.
                    WaitForSecondsOperation waitForSecondsOperation = new WaitForSecondsOperation(1);
                    waitForSecondsOperation.finished += () =>
                    {
                        LangUtils.InvokeEvent(onResponse, msg);
                    };
                },
                Env.netflow.GetOperationTimeout( OperationCode.TelbeToLBEntriesByRankRange ));
        }

        /// <summary>
        /// Looks up a single entry keyed by the logged-in player's id.
        /// </summary>
        public void GetLeaderboardPlayerEntry(string leaderboardTelbeToId, Action<GetLeaderboardEntriesMessage> onResponse)
        {
            GetLeaderboardEntries(leaderboardTelbeToId, new List<string>() { zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId }, onResponse);
        }

        public void GetLeaderboardClanEntry(string leaderboardTelbeToId, string clanName, Action<GetLeaderboardEntriesMessage> onResponse)
        {
            GetLeaderboardEntries(leaderboardTelbeToId, new List<string>() { clanName }, onResponse);
        }

        public void GetLeaderboardClanEntries(string leaderboardTelbeToId, List<string> clanNames, Action<GetLeaderboardEntriesMessage> onResponse)
        {
            GetLeaderboardEntries(leaderboardTelbeToId, clanNames, onResponse);
        }

        /// <summary>
        /// All entry lookups funnel here and share the one-second delayed delivery and the
        /// player-entry timeout.
        /// </summary>
        protected virtual void GetLeaderboardEntries(string leaderboardTelbeToId, List<string> ownerIds, Action<GetLeaderboardEntriesMessage> onResponse)
        {
            zenmetor.Telbeto.Telbeto.Instance.GetLeaderboardEntries(
                leaderboardTelbeToId,
                ownerIds,
                EntityType.PLAYER,
                (msg) =>
                {
                    // Give some time to the user before call onResponse.
                    WaitForSecondsOperation waitForSecondsOperation = new WaitForSecondsOperation(1);
                    waitForSecondsOperation.finished += () =>
                    {
                        LangUtils.InvokeEvent(onResponse, msg);
                    };
                },
                Env.netflow.GetOperationTimeout(OperationCode.TelbeToLBPlayerEntry));
        }

        /// <summary>
        /// Unlike the lookups, the response is delivered without a delay.
        /// </summary>
        public virtual void SetLeaderboardPlayerEntry(string leaderboardTelbeToId, long score, Action<SetLeaderboardEntryMessage> onResponse)
        {
            zenmetor.Telbeto.Telbeto.Instance.SetLeaderboardEntry(
                new LeaderboardEntry(
                    leaderboardTelbeToId,
                    zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId,
                    score),
                (msg) =>
                {
                    LangUtils.InvokeEvent(onResponse, msg);
                });
        }

        /// <summary>
        /// Each call replaces any running attempt, so at most one authentication sequence is
        /// active.
        /// </summary>
        void Authenticate()
        {
			if (Env.crittercism != null)
			{
				Env.crittercism.LeaveBreadcrumb("telbeto_auth");
			}
			
            if (authenticationOpp != null)
            {
                authenticationOpp.Terminate();
            }

            // Waits one realtime second, then authenticates. The success delegate and both failure
            // delegates clear authenticationOpp so a later call does not terminate a finished
            // sequence.
            authenticationOpp = new ActionSequence(

                new ActionDelayRealtimeSec( 1f ),
                new Authentication(
                delegate {
                // On success the flag is set, the first-run registration is recorded and the
                // network watchdog is reset when present.
                state.Set(State.CONNECTION_ESTABLISHED);
                RegisterIfNotYet();
                if (Env.networkWatchdog != null)
                {
                    Env.networkWatchdog.Reset();
                }
                authenticationOpp = null;
            },
                delegate {
                    // Both failure paths clear the flag and restart the whole client through
                    // ReConnect.
                    state.Reset(State.CONNECTION_ESTABLISHED);
                    authenticationOpp = null;
                    ReConnect();
                },
                delegate {
                state.Reset(State.CONNECTION_ESTABLISHED);
                authenticationOpp = null;
                ReConnect();
                }));
            
            authenticationOpp.Start();
        }

        /// <summary>
        /// Writes "True" the first time only; afterwards the stored value is non-empty and nothing
        /// changes.
        /// </summary>
        void RegisterIfNotYet()
        {

            var registeredStr = PlayerPrefs.GetString(TELBETO_REGISTER_KEY, string.Empty);
            if (registeredStr == string.Empty)
            {
                PlayerPrefs.SetString(TELBETO_REGISTER_KEY, "True");
                PlayerPrefs.Save();
            }

        }

        /// <summary>
        /// The flag is cleared first, so IsConnectionEstablished stays false until Authenticate
        /// succeeds again.
        /// </summary>
        public void Connect()
        {	
			if (Env.crittercism != null)
			{
				Env.crittercism.LeaveBreadcrumb("telbeto_connct");
			}
            state.Reset(State.CONNECTION_ESTABLISHED);
            if (Env.Online)
            {
                if (!TelbetoClient.Instance.IsConnected())
                {
                    // Assignment replaces any earlier OnConnected handler, so repeated calls do
                    // not stack authentication attempts.
                    TelbetoClient.Instance.OnConnected = (s) => { Authenticate(); };
                    TelbetoClient.Instance.Connect();
                }
                else
                {
                    // When already connected, Connect only disconnects; the reconnect then comes
                    // from Handle_TelbetoDisconnect calling Connect again.
                    TelbetoClient.Instance.Disconnect();
                }
            }
            else
            {
                // Offline, authentication runs without opening a connection.
                Authenticate();
            }
        }
        
        public void ReConnect()
        {
			if (Env.crittercism != null)
			{
				Env.crittercism.LeaveBreadcrumb( "telbeto_restart" );
			}
            Restart();
        }
        
        /// <summary>
        /// True only between a successful Authentication and the next Connect or authentication
        /// failure.
        /// </summary>
        public bool IsConnectionEstablished()
        {
            return state.Has(State.CONNECTION_ESTABLISHED);
        }
        
        /// <summary>
        /// Restarts Telbeto.
        /// </summary>
        public void Restart()
        {           
            // Uses the codes from Env.ids but keeps the URI stored by the last Initialize.
            Initialize(Env.ids.cgsCode, Env.ids.gameCode, edgeDistribtorUri);
            Connect();
        }

        private void Log(string message)
        {
        }

        /// <summary>
        /// Sets haveAnswer when the server replies, which ends the wait loop in ResetUser.
        /// </summary>
        private void ResetTelbetoUser()
        {
            zenmetor.Telbeto.Telbeto.Instance.DeleteAllAttributes(zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId, (DeleteAllAttributesMessage deleteAllAttributesMessage) =>
            {
                haveAnswer = true;
                Log("Response succeeded: " + deleteAllAttributesMessage.succeeded);
            });
        }

        /// <summary>
        /// Shared between ResetUser and its callbacks; any error, disconnect, exception, failed
        /// login or delete reply sets it.
        /// </summary>
        bool haveAnswer = false;
        /// <summary>
        /// Blocks the caller: it starts the delete, then spins on Think until an answer or timeoutS
        /// (5 seconds) of realtime. For example, with no reply, the loop returns after roughly 5
        /// seconds.
        /// </summary>
        public virtual void ResetUser()
        {
            Log("Starting");
            haveAnswer = false;
            float time = Time.realtimeSinceStartup;
            // When loginType is NONE, the client is initialised with local handlers and logged in
            // before the delete; otherwise the delete is sent directly.
            if (zenmetor.Telbeto.Telbeto.Instance.loginType == LoginType.NONE)
            {
                zenmetor.Telbeto.Telbeto.Instance.InitTelbeto(
                    Env.ids.gameCode,
                   null,
                    (string messageText, LogLevel logLevel, int systemId) =>
                    {
                        if (logLevel == LogLevel.LOG_LEVEL_ERROR)
                        {
                            Log(messageText);
                            haveAnswer = true;
                        }
                    },
                    (DisconnectReason reason, string description) =>
                    {
                        Log("Disconnected: " + reason + ", description = " + description);
                        haveAnswer = true;
                    },
                    (exception, stackTrace) =>
                    {
                        System.Text.StringBuilder str = new System.Text.StringBuilder();
                        foreach (System.Diagnostics.StackFrame frame in stackTrace)
                        {
                            str.AppendLine(frame.ToString());
                        }
                        Log("Network error: " + exception.Message + ", stackTrace: " + str.ToString());
                        haveAnswer = true;
                    },
                    edgeDistribtorUri);
                zenmetor.Telbeto.Telbeto.Instance.Login(
                    (bool success) =>
                    {
                        if (!success)
                        {
                            Log("Auth error");
                            haveAnswer = true;
                            return;
                        }
                        ResetTelbetoUser();
                    });

            }
            else
            {
                ResetTelbetoUser();
            }

            // Think must be pumped here because callbacks arrive only through it and Update does
            // not run while this loop holds the thread.
            while (!haveAnswer)
            {
                zenmetor.Telbeto.Telbeto.Instance.Think();
                if (Time.realtimeSinceStartup - time >= timeoutS)
                {
                    Log("Timeout");
                    return;
                }
            }
        }

        /// <summary>
        /// Disconnects the singleton client directly, without the breadcrumb or flag handling of
        /// Connect.
        /// </summary>
        public void Shutdown()
        {
            zenmetor.Telbeto.Telbeto.Instance.Disconnect();
        }
    }

    /// <summary>
    /// Offline variant: nothing is set up or pumped, and authentication always reports true.
    /// </summary>
    public class TelbeToOffline : TelbeTo
    {
        public override void Initialize(string cgsServerCode, string gameCode, string edgeDistribtorUri)
        {
            // do nothing
        }

        public override void AttemptAuthentication(Action<bool> Handle_AuthenticationResult, float timeout)
        {
            LangUtils.InvokeEvent(Handle_AuthenticationResult, true);
        }

        public override void Update()
        {
            // do nothing
        }

        /// <summary>
        /// Returns null instead of a message, so callers of the offline service get no response
        /// object.
        /// </summary>
        public override CustomGameServerMessageMessage SendCGSMessage(string requestBody, float timeOut)
        {
            return null;
        }
    }
}
