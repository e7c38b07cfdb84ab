/*
 * Implements TelbetoImpl's connection and sign-in part, plus a set of group requests. InitTelbeto
 * stores the game's settings, points TelbetoClient at the edge server and routes the client's
 * disconnects to OnClientDisconnected. The login methods then reach the server through
 * AuthenticateDevice or the Facebook calls and record the result with FinishLogin. Disconnects
 * started here go through DisconnectInternal, which parks one follow-up step that
 * OnClientDisconnected runs instead of telling the game; Reset chains that with a fresh connect.
 * Each group method builds a message, picks the Send overload that fits the delegate and timeout
 * it was given, and turns any exception into a logged null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using zenmetor.Telbeto.Internal;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// The part of TelbetoImpl that starts the client and keeps it signed in (the device login, the
	/// connect, reset and disconnect steps the email calls go through), and the group calls that
	/// ClanAPITelbeTo makes.
	/// </summary>
	public sealed partial class TelbetoImpl : Telbeto
	{
		private string _deviceId;
		private string gameId;
		private string store;
		private FacebookWrapper facebookWrapper;
		private TelbetoClient.OnDisconnectedDelegateWithDescription callersOnDisconnected;
		private OnDisconnectedDelegateInternal onDisconnectedInternal;
		/// <summary>
		/// Set after the first InitTelbeto, so a later InitTelbeto does not call
		/// RegisterNotifications again.
		/// </summary>
		private bool notificationsRegistered;

		/// <summary>
		/// Login, register and associate each keep their own address, password and caller's
		/// delegate, and register and associate also keep their own error pair, so no two email
		/// operations share these fields.
		/// </summary>
		private LoginEmailFlow loginEmailFlow;
		private string loginEmailEmailAddress;
		private string loginEmailPassword;
		private LoginEmailFlow.OnEmailLoginCompleteDelegate callersOnLoginEmail;
		private string registerEmailEmailAddress;
		private string registerEmailPassword;
		private LoginEmailFlow.OnEmailLoginCompleteDelegate callersOnRegisterEmail;
		private ErrorType registerEmailError;
		private string registerEmailErrorDescription;
		private string associateEmailEmailAddress;
		private string associateEmailPassword;
		private LoginEmailFlow.OnEmailLoginCompleteDelegate callersOnAssociateEmail;
		private ErrorType associateEmailError;
		private string associateEmailErrorDescription;
		private string rawPassword;
		private OnLogoutDelegate onLogoutEmailInternal;

		/// <summary>
		/// Each request that may connect first has its own trio of fields (message, caller's
		/// delegate, caller's timeout). The matching ConnectFor method below gives it its own
		/// OnConnected slot on TelbetoClient.
		/// </summary>
		private GetCurrentUTCTimeMessage getCurrentUTCTimeMessage;
		private GetCurrentUTCTimeMessage.OnResponse callersUTCTimeDelegate;
		private float? callersUTCTimeTimeout;
		private ForgotEmailPasswordMessage forgotEmailPasswordMessage;
		private ForgotEmailPasswordMessage.OnResponse callersForgotEmailDelegate;
		private float? callersForgotEmailTimeout;
		private UpdateEmailPasswordMessage updateEmailPasswordMessage;
		private UpdateEmailPasswordMessage.OnResponse callersUpdateEmailDelegate;
		private float? callersUpdateEmailTimeout;

		/// <summary>
		/// The edge server is named by edgeDistributorUri (host and port); the game's handlers get
		/// the client's log, exceptions and disconnects.
		/// </summary>
		public override void InitTelbeto(string gameId, FacebookWrapper facebookWrapper, TelbetoClient.OnLogMessageDelegate onLogMessage, TelbetoClient.OnDisconnectedDelegateWithDescription onDisconnected, TelbetoClient.OnExceptionDelegate onException, string edgeDistributorUri, string store = null)
		{
			this.gameId = gameId;
			this.facebookWrapper = facebookWrapper;
			this.store = store;
			this.callersOnDisconnected = onDisconnected;
			// Rebuilt on every call, so a later InitTelbeto with another gameId or store passes
			// the new values to the email flow.
			this.loginEmailFlow = new LoginEmailFlow(gameId, GetPlatform(), store);

			TelbetoClient.Instance.OnLogMessage = onLogMessage;
			TelbetoClient.Instance.OnException = onException;
			// The game's onDisconnected is never handed to the client. It is kept in
			// callersOnDisconnected and reached only through OnClientDisconnected, which first
			// gives disconnects started here their own step.
			TelbetoClient.Instance.OnDisconnectedWithDescription = OnClientDisconnected;
			// Stored as given, even when the string does not parse as an absolute URI.
			TelbetoClient.Instance.loadBalancerUrl = edgeDistributorUri;
			Uri edge;
			// An absolute URI with port 9000 sets host and port 9000. With no port, Uri.Port gives
			// the scheme's default, or -1 if the scheme has none. A relative string fails, and the
			// client's host and port keep their earlier values.
			if (Uri.TryCreate(edgeDistributorUri, UriKind.Absolute, out edge))
			{
				TelbetoClient.Instance.host = edge.Host;
				TelbetoClient.Instance.port = edge.Port;
			}

			if (!this.notificationsRegistered)
			{
				RegisterNotifications();
				this.notificationsRegistered = true;
			}
		}

		public override LoginState Login(Action<bool> onLoginComplete)
		{
			// Login is the device login under another name.
			return LogInToTelbeto(onLoginComplete);
		}

		/// <summary>
		/// The device login: connects when needed, then signs in by the device's login id.
		/// </summary>
		public override LoginState LogInToTelbeto(Action<bool> onLoginComplete)
		{
			// Both conditions must hold, so a loginType left set while the client is not connected
			// falls through to a new device login.
			if (this.loginType != LoginType.NONE && TelbetoClient.Instance.IsConnected())
			{
				this.loginError = ErrorType.ALREADY_LOGGED_IN;
				return LoginState.ALREADY_LOGGED_IN;
			}
			// AuthenticateDevice returns ERROR only before any network step, and in that case
			// onLoginComplete is never called. The caller learns of the failure from the returned
			// ERROR and from loginErrorDescription.
			AuthenticationState state = AuthenticateDevice(success => onLoginComplete(success));
			return state == AuthenticationState.ERROR ? LoginState.ERROR : LoginState.LOGIN_IN_PROGRESS;
		}

		public override LoginState LoginFacebookPlayer(Action<bool> onLoginComplete)
		{
			if (this.facebookWrapper == null)
			{
				this.loginError = ErrorType.UNSUPPORTED_ACCOUNT_TYPE;
				this.loginErrorDescription = "No Facebook wrapper was given to InitTelbeto";
				return LoginState.ERROR;
			}
			// Returns STARTED at once. The outcome arrives only through onLoginComplete, after the
			// wrapper's login and then the server call.
			this.facebookWrapper.Login(loggedIn =>
			{
				if (!loggedIn)
				{
					// Only the error type is set; loginErrorDescription keeps whatever it held
					// before.
					this.loginError = ErrorType.FACEBOOK_CREDENTIAL_VALIDATION_ERROR;
					onLoginComplete(false);
					return;
				}
				// Sends loginId as it stands, which stays empty until AuthenticateDevice has
				// filled it.
				TelbetoInternal.AuthenticateFacebookPlayer(this.loginId, this.facebookWrapper.auth, null, null, this.gameId, GetPlatform(), this.store, message =>
				{
					// FinishLogin runs before the game's callback, so the callback can already
					// read loginType, playerInfo and loginError.
					FinishLogin(message.succeeded, LoginType.FACEBOOK, message.response, message.response.playerInfo);
					onLoginComplete(message.succeeded);
				}, null);
			});
			return LoginState.STARTED;
		}

		public override LoginState RegisterFacebook(Action<bool> onRegisterComplete)
		{
			// Registration needs a finished device login. A missing wrapper reports the same
			// NOT_LOGGED_IN error.
			if (this.facebookWrapper == null || this.loginType != LoginType.DEVICE)
			{
				this.loginError = ErrorType.NOT_LOGGED_IN;
				return LoginState.ERROR;
			}
			TelbetoInternal.RegisterFacebookPlayer(this.loginId, this.facebookWrapper.auth, null, null, this.gameId, message =>
			{
				FinishLogin(message.succeeded, LoginType.FACEBOOK, message.response, message.response.playerInfo);
				onRegisterComplete(message.succeeded);
			}, null);
			return LoginState.LOGIN_IN_PROGRESS;
		}

		public override bool Logout(OnLogoutDelegate onLogout)
		{
			if (this.loginType == LoginType.EMAIL)
			{
				// Email sign-outs go to LogoutEmail, and its result is returned.
				return LogoutEmail(onLogout);
			}
			// DisconnectInternal sets NONE as well, but setting it here first means loginType
			// reads NONE even while the disconnect is still pending.
			this.loginType = LoginType.NONE;
			// onLogout runs synchronously when the client is already disconnected; otherwise it
			// runs when the client reports the disconnect.
			DisconnectInternal(() => onLogout());
			return true;
		}

		public override void Think()
		{
			// Forwards to TelbetoClient; this class drives the client only through this call and
			// the connect and disconnect calls.
			TelbetoClient.Instance.Think();
		}

		public override void Disconnect()
		{
			this.loginType = LoginType.NONE;
			// Unlike DisconnectInternal, this parks no follow-up step, so if the client reports
			// this disconnect, OnClientDisconnected passes it on to the game's handler.
			TelbetoClient.Instance.Disconnect();
		}

		public override void AddGroupMembershipModifiedCallback(OnGroupMembershipModifiedNotification deleg)
		{
			// Adding the same delegate twice makes it run twice per notification.
			this.onGroupMembershipModified += deleg;
		}

		public override void RemoveGroupMembershipModifiedCallback(OnGroupMembershipModifiedNotification deleg)
		{
			// Removes the last added occurrence of the delegate; removing one that was never added
			// changes nothing.
			this.onGroupMembershipModified -= deleg;
		}

		/// <summary>
		/// Returns EDGE_SERVER_LOGIN_IN_PROGRESS when onAuthenticated will be called later, ERROR when
		/// no login id can be had.
		/// </summary>
		AuthenticationState AuthenticateDevice(AuthenticatePlayerFlow.OnAuthenticated onAuthenticated)
		{
			// The id is taken from the first non-empty source: the field, then the PlayerPrefs key
			// "TelbetoLoginId", then the device identifier. For example, on a first launch with
			// nothing saved it becomes deviceUniqueIdentifier; after one success it is saved, and
			// the next launch reads it from PlayerPrefs.
			if (string.IsNullOrEmpty(this.loginId))
			{
				this.loginId = PlayerPrefs.GetString("TelbetoLoginId", string.Empty);
			}
			if (string.IsNullOrEmpty(this.loginId))
			{
				this.loginId = getDeviceIdentifier();
			}
			if (string.IsNullOrEmpty(this.loginId))
			{
				this.loginError = ErrorType.SEND_ERROR;
				this.loginErrorDescription = "Unable to set the device Id";
				return AuthenticationState.ERROR;
			}

			// The id is saved only after a successful login, so a failed first attempt does not
			// store the device identifier.
			AuthenticatePlayerFlow flow = new AuthenticatePlayerFlow(success =>
			{
				if (success)
				{
					PlayerPrefs.SetString("TelbetoLoginId", this.loginId);
					PlayerPrefs.Save();
				}
				onAuthenticated(success);
			});
			if (TelbetoClient.Instance.IsConnected())
			{
				flow.Start(this.loginId, this.gameId, GetPlatform(), this.store);
			}
			else
			{
				// A one-shot handler: it clears itself before acting, so a later Connect does not
				// start a second device login. Assigning it replaces any OnConnected handler
				// already set.
				TelbetoClient.Instance.OnConnected = connected =>
				{
					TelbetoClient.Instance.OnConnected = null;
					if (connected)
					{
						flow.Start(this.loginId, this.gameId, GetPlatform(), this.store);
					}
					else
					{
						// The caller still gets onAuthenticated(false), so a connect failure looks
						// to the caller like any other failed login.
						this.loginError = ErrorType.NOT_CONNECTED;
						this.loginErrorDescription = "Connect failed prior to device login";
						onAuthenticated(false);
					}
				};
				TelbetoClient.Instance.Connect();
			}
			// Returned while the connect or login is still pending; success or failure arrives
			// only through onAuthenticated.
			return AuthenticationState.EDGE_SERVER_LOGIN_IN_PROGRESS;
		}

		/// <summary>
		/// Drops the connection and opens a new one that is not signed in yet.
		/// </summary>
		void Reset(OnResetDelegate onReset)
		{
			// The new connect is started only once the old connection is reported gone. Because
			// DisconnectInternal sets loginType to NONE, the player counts as signed out after a
			// reset.
			DisconnectInternal(() =>
			{
				TelbetoClient.Instance.OnConnected = connected =>
				{
					TelbetoClient.Instance.OnConnected = null;
					onReset(connected);
				};
				TelbetoClient.Instance.Connect();
			});
		}

		void DisconnectInternal(OnDisconnectedDelegateInternal onDisconnected)
		{
			this.loginType = LoginType.NONE;
			if (!TelbetoClient.Instance.IsConnected())
			{
				// Runs the step synchronously, before DisconnectInternal returns, since no
				// disconnect event will come.
				onDisconnected();
				return;
			}
			// Only one follow-up step is held; a second call made before the disconnect arrives
			// replaces the first.
			this.onDisconnectedInternal = onDisconnected;
			TelbetoClient.Instance.Disconnect();
		}

		/// <summary>
		/// A disconnect this class asked for goes to its own step; any other one signs the player out
		/// and goes to the game.
		/// </summary>
		void OnClientDisconnected(DisconnectReason reason, string description)
		{
			if (this.onDisconnectedInternal != null)
			{
				// Cleared before running, so the step can itself call DisconnectInternal and park
				// a new step.
				OnDisconnectedDelegateInternal next = this.onDisconnectedInternal;
				this.onDisconnectedInternal = null;
				next();
				return;
			}
			// Any disconnect without a parked step, whether dropped by the network or requested
			// through Disconnect, ends here.
			OnDisconnectedByClient(reason, description);
		}

		void OnDisconnectedByClient(DisconnectReason reason, string description)
		{
			// The game learns of the disconnect only after loginType is already NONE.
			this.loginType = LoginType.NONE;
			if (this.callersOnDisconnected != null)
			{
				this.callersOnDisconnected(reason, description);
			}
		}

		void ConnectForGetCurrentUTCTime(TelbetoClient.OnConnectedDelegate onConnected)
		{
			// The three requests use separate slots, so these connects do not overwrite the
			// OnConnected handler that AuthenticateDevice and Reset use.
			TelbetoClient.Instance.OnConnectedForGetCurrentUTCTime = onConnected;
			TelbetoClient.Instance.Connect();
		}

		void ConnectForForgotEmailPassword(TelbetoClient.OnConnectedDelegate onConnected)
		{
			TelbetoClient.Instance.OnConnectedForForgotEmailPassword = onConnected;
			TelbetoClient.Instance.Connect();
		}

		void ConnectForUpdateEmailPassword(TelbetoClient.OnConnectedDelegate onConnected)
		{
			TelbetoClient.Instance.OnConnectedForUpdateEmailPassword = onConnected;
			TelbetoClient.Instance.Connect();
		}

		string getDeviceIdentifier()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}

		void FinishLogin(bool success, LoginType type, AbstractTelbetoResponseMessage response, PlayerInfo playerInfo)
		{
			// On failure, playerInfo and loginType keep their previous values; only the error pair
			// changes.
			if (success)
			{
				this.playerInfo = playerInfo;
				this.loginType = type;
				this.loginError = ErrorType.NO_ERROR;
				this.loginErrorDescription = null;
			}
			else
			{
				// The response is read only on failure; on success only playerInfo and type are
				// used.
				this.loginError = response.errorType;
				this.loginErrorDescription = response.description;
			}
		}

		static PlatformType GetPlatform()
		{
			// Only Android and iPhone players are mapped. The Unity editor and desktop builds
			// report UNKNOWN to the server.
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					return PlatformType.ANDROID;
				case RuntimePlatform.IPhonePlayer:
					return PlatformType.IOS;
				default:
					return PlatformType.UNKNOWN;
			}
		}

		public override GetMyGroupsMessage GetMyGroups(string groupType, GetMyGroupsMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			try
			{
				GetMyGroupsMessage message = new GetMyGroupsMessage(groupType);
				// The Send overload is chosen by which arguments were given: both, timeout only,
				// delegate only, or neither. For example, a delegate with a null timeout calls
				// Send(deleg).
				if (timeoutInSeconds != null && deleg != null)
					message.Send(deleg, timeoutInSeconds.Value);
				else if (timeoutInSeconds != null)
					message.Send(timeoutInSeconds.Value);
				else if (deleg != null)
					message.Send(deleg);
				else
					message.Send();
				return message;
			}
			catch (Exception e)
			{
				// Logs the exception with the current stack trace. The caller then gets null
				// instead of a message and must check for it.
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, System.Environment.StackTrace);
				return null;
			}
		}

		public override GetRandomGroupsMessage GetRandomGroups(string groupType, int groupSizeMin, int groupSizeMax, int maxGroupsReturned, GetRandomGroupsMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			try
			{
				// Same send pattern as GetMyGroups; the size bounds and the group count go into
				// the message unchanged.
				GetRandomGroupsMessage message = new GetRandomGroupsMessage(groupType, groupSizeMin, groupSizeMax, maxGroupsReturned);
				if (timeoutInSeconds != null && deleg != null)
					message.Send(deleg, timeoutInSeconds.Value);
				else if (timeoutInSeconds != null)
					message.Send(timeoutInSeconds.Value);
				else if (deleg != null)
					message.Send(deleg);
				else
					message.Send();
				return message;
			}
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, System.Environment.StackTrace);
				return null;
			}
		}

		public override SearchForGroupsMessage SearchForGroups(SearchForGroupsRequest.SearchType searchType, string searchString, string groupType, int pageSize, int pageIndex, SearchForGroupsMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			try
			{
				// The search type, search string and paging values are passed straight to the
				// message; the send and failure handling are as in GetMyGroups.
				SearchForGroupsMessage message = new SearchForGroupsMessage(searchType, searchString, groupType, pageSize, pageIndex);
				if (timeoutInSeconds != null && deleg != null)
					message.Send(deleg, timeoutInSeconds.Value);
				else if (timeoutInSeconds != null)
					message.Send(timeoutInSeconds.Value);
				else if (deleg != null)
					message.Send(deleg);
				else
					message.Send();
				return message;
			}
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, System.Environment.StackTrace);
				return null;
			}
		}

		public override LeaveGroupMessage LeaveGroup(string groupName, string groupType, LeaveGroupMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			try
			{
				// Leaves the group named by the name and type pair; a thrown exception returns
				// null here rather than reaching the caller.
				LeaveGroupMessage message = new LeaveGroupMessage(groupName, groupType);
				if (timeoutInSeconds != null && deleg != null)
					message.Send(deleg, timeoutInSeconds.Value);
				else if (timeoutInSeconds != null)
					message.Send(timeoutInSeconds.Value);
				else if (deleg != null)
					message.Send(deleg);
				else
					message.Send();
				return message;
			}
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, System.Environment.StackTrace);
				return null;
			}
		}

		public override RemovePlayerFromGroupMessage RemovePlayerFromGroup(string groupName, string groupType, string playerId, RemovePlayerFromGroupMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			try
			{
				// Names the player to remove by playerId within the named group, using the same
				// four-way send as GetMyGroups.
				RemovePlayerFromGroupMessage message = new RemovePlayerFromGroupMessage(groupName, groupType, playerId);
				if (timeoutInSeconds != null && deleg != null)
					message.Send(deleg, timeoutInSeconds.Value);
				else if (timeoutInSeconds != null)
					message.Send(timeoutInSeconds.Value);
				else if (deleg != null)
					message.Send(deleg);
				else
					message.Send();
				return message;
			}
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, System.Environment.StackTrace);
				return null;
			}
		}

		public override SetGroupAttributesMessage SetGroupAttributes(string groupName, string groupType, List<GroupAttribute> attributes, SetGroupAttributesMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			try
			{
				// The attribute list is passed to the message as given, with no check for null or
				// empty here.
				SetGroupAttributesMessage message = new SetGroupAttributesMessage(groupName, groupType, attributes);
				if (timeoutInSeconds != null && deleg != null)
					message.Send(deleg, timeoutInSeconds.Value);
				else if (timeoutInSeconds != null)
					message.Send(timeoutInSeconds.Value);
				else if (deleg != null)
					message.Send(deleg);
				else
					message.Send();
				return message;
			}
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, System.Environment.StackTrace);
				return null;
			}
		}

		public override SendJoinGroupRequestMessage SendJoinGroupRequest(string groupName, string groupType, int maxGroupSize, SendJoinGroupRequestMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			try
			{
				// maxGroupSize travels with the request, and the send and failure handling match
				// GetMyGroups.
				SendJoinGroupRequestMessage message = new SendJoinGroupRequestMessage(groupName, groupType, maxGroupSize);
				if (timeoutInSeconds != null && deleg != null)
					message.Send(deleg, timeoutInSeconds.Value);
				else if (timeoutInSeconds != null)
					message.Send(timeoutInSeconds.Value);
				else if (deleg != null)
					message.Send(deleg);
				else
					message.Send();
				return message;
			}
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, System.Environment.StackTrace);
				return null;
			}
		}

		public override GetPaginatedGroupMemberAttributesMessage GetPaginatedGroupMemberAttributes(string groupName, string groupType, List<string> attributeNames, int pageNumber, int pageSize, GetPaginatedGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			try
			{
				// Paged by pageNumber and pageSize, with the attribute names selecting what each
				// member returns.
				GetPaginatedGroupMemberAttributesMessage message = new GetPaginatedGroupMemberAttributesMessage(groupName, groupType, attributeNames, pageNumber, pageSize);
				if (timeoutInSeconds != null && deleg != null)
					message.Send(deleg, timeoutInSeconds.Value);
				else if (timeoutInSeconds != null)
					message.Send(timeoutInSeconds.Value);
				else if (deleg != null)
					message.Send(deleg);
				else
					message.Send();
				return message;
			}
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, System.Environment.StackTrace);
				return null;
			}
		}

		public override SetGroupMemberAttributesMessage SetGroupMemberAttributes(string groupName, string groupType, List<string> playerIds, List<PlayerAttribute> attributes, SetGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			try
			{
				// Applies the same attribute list to every id in playerIds, using the same send
				// pattern as the other group calls.
				SetGroupMemberAttributesMessage message = new SetGroupMemberAttributesMessage(groupName, groupType, playerIds, attributes);
				if (timeoutInSeconds != null && deleg != null)
					message.Send(deleg, timeoutInSeconds.Value);
				else if (timeoutInSeconds != null)
					message.Send(timeoutInSeconds.Value);
				else if (deleg != null)
					message.Send(deleg);
				else
					message.Send();
				return message;
			}
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, System.Environment.StackTrace);
				return null;
			}
		}

		public override GetReceivedJoinGroupRequestsMessage GetReceivedJoinGroupRequests(string groupType, GetReceivedJoinGroupRequestsMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			try
			{
				// Only the group type is sent; the result comes through the response delegate or
				// the returned message.
				GetReceivedJoinGroupRequestsMessage message = new GetReceivedJoinGroupRequestsMessage(groupType);
				if (timeoutInSeconds != null && deleg != null)
					message.Send(deleg, timeoutInSeconds.Value);
				else if (timeoutInSeconds != null)
					message.Send(timeoutInSeconds.Value);
				else if (deleg != null)
					message.Send(deleg);
				else
					message.Send();
				return message;
			}
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, System.Environment.StackTrace);
				return null;
			}
		}

		public override SendJoinGroupInviteMessage SendJoinGroupInvite(string groupName, string groupType, string playerId, long expirationInMillis, SendJoinGroupInviteMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			try
			{
				// expirationInMillis is a long in milliseconds, unlike the float seconds of
				// timeoutInSeconds.
				SendJoinGroupInviteMessage message = new SendJoinGroupInviteMessage(groupName, groupType, playerId, expirationInMillis);
				if (timeoutInSeconds != null && deleg != null)
					message.Send(deleg, timeoutInSeconds.Value);
				else if (timeoutInSeconds != null)
					message.Send(timeoutInSeconds.Value);
				else if (deleg != null)
					message.Send(deleg);
				else
					message.Send();
				return message;
			}
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, System.Environment.StackTrace);
				return null;
			}
		}

		public override GetMyReceivedGroupInvitesMessage GetMyReceivedGroupInvites(string groupType, GetMyReceivedGroupInvitesMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			try
			{
				// Only the group type is sent; failures are logged and null is returned.
				GetMyReceivedGroupInvitesMessage message = new GetMyReceivedGroupInvitesMessage(groupType);
				if (timeoutInSeconds != null && deleg != null)
					message.Send(deleg, timeoutInSeconds.Value);
				else if (timeoutInSeconds != null)
					message.Send(timeoutInSeconds.Value);
				else if (deleg != null)
					message.Send(deleg);
				else
					message.Send();
				return message;
			}
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, System.Environment.StackTrace);
				return null;
			}
		}

		public override GetGroupsAttributesMessage GetGroupsAttributes(List<GroupDescriptor> groups, GetGroupsAttributesMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			try
			{
				// Groups are named by GroupDescriptor values rather than by name and type strings.
				GetGroupsAttributesMessage message = new GetGroupsAttributesMessage(groups);
				if (timeoutInSeconds != null && deleg != null)
					message.Send(deleg, timeoutInSeconds.Value);
				else if (timeoutInSeconds != null)
					message.Send(timeoutInSeconds.Value);
				else if (deleg != null)
					message.Send(deleg);
				else
					message.Send();
				return message;
			}
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, System.Environment.StackTrace);
				return null;
			}
		}

		public override GetGroupsAttributesByIdMessage GetGroupsAttributesById(List<string> groupIds, List<string> attributeNames, GetGroupsAttributesByIdMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			try
			{
				// Groups are addressed by id here, with attribute names selecting what each group
				// returns.
				GetGroupsAttributesByIdMessage message = new GetGroupsAttributesByIdMessage(groupIds, attributeNames);
				if (timeoutInSeconds != null && deleg != null)
					message.Send(deleg, timeoutInSeconds.Value);
				else if (timeoutInSeconds != null)
					message.Send(timeoutInSeconds.Value);
				else if (deleg != null)
					message.Send(deleg);
				else
					message.Send();
				return message;
			}
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, System.Environment.StackTrace);
				return null;
			}
		}

		public override GetGroupsMetaDataMessage GetGroupsMetaData(List<GroupDescriptor> groups, GetGroupsMetaDataMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			try
			{
				// Takes the same GroupDescriptor list as GetGroupsAttributes but builds the
				// metadata request.
				GetGroupsMetaDataMessage message = new GetGroupsMetaDataMessage(groups);
				if (timeoutInSeconds != null && deleg != null)
					message.Send(deleg, timeoutInSeconds.Value);
				else if (timeoutInSeconds != null)
					message.Send(timeoutInSeconds.Value);
				else if (deleg != null)
					message.Send(deleg);
				else
					message.Send();
				return message;
			}
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, System.Environment.StackTrace);
				return null;
			}
		}
	}
}
