using System;
using JSON=LitJson.JsonData;
using System.Collections.Generic;

namespace zenmetor.Telbeto.Internal
{
	/// <summary>
	/// Unlike TelbetoImpl, none of these methods catch exceptions; errors from building or sending
	/// reach the caller.
	/// </summary>
	public static class TelbetoInternal
	{
		/// <summary>
		/// Requests for the current UTC time from the server.
		/// </summary>
		/// <returns>
		/// Server time.
		/// </returns>
		public static 
			GetCurrentUTCTimeMessage GetCurrentUTCTime(
			GetCurrentUTCTimeMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// The same four-way send as elsewhere: callback and timeout are passed only when
			// given.
			var msg = new GetCurrentUTCTimeMessage();

			if (timeoutInSeconds != null && deleg != null)
				msg.Send(deleg, timeoutInSeconds.Value);
			else if (timeoutInSeconds != null)
				msg.Send(timeoutInSeconds.Value);
			else if (deleg != null)
				msg.Send(deleg);
			else
				msg.Send();
			
			return msg;
		}

		/// <summary>
		/// Requests the public key from the server.
		/// </summary>
		/// <returns>
		/// The public key.
		/// </returns>
		public static GetPublicKeyMessage GetPublicKey(string clientSdkVersion,
			GetPublicKeyMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// The client SDK version goes with the request so the server can answer for that
			// version.
			var msg = new GetPublicKeyMessage(clientSdkVersion);

			if (timeoutInSeconds != null && deleg != null)
				msg.Send(deleg, timeoutInSeconds.Value);
			else if (timeoutInSeconds != null)
				msg.Send(timeoutInSeconds.Value);
			else if (deleg != null)
				msg.Send(deleg);
			else
				msg.Send();
			
			return msg;
		}

		/// <summary>
		/// Requests a new Telbeto session
		/// </summary>
		public static NewSessionMessage NewSession(string clientSdkVersion, string s,
			NewSessionMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// The second argument is passed to the request unchanged.
			var msg = new NewSessionMessage(clientSdkVersion, s);

			if (timeoutInSeconds != null && deleg != null)
				msg.Send(deleg, timeoutInSeconds.Value);
			else if (timeoutInSeconds != null)
				msg.Send(timeoutInSeconds.Value);
			else if (deleg != null)
				msg.Send(deleg);
			else
				msg.Send();

			return msg;
		}

		#region Health Calls

		/// <summary>
		/// Associates an email address with a player.
		/// </summary>
		/// <param name="loginId">
		/// The current player ID
		/// </param>
		/// <param name="email">
		/// The email address to associate with the player.
		/// </param>
		public static
			AssociateEmailToAdditionalPlayerMessage AssociateEmailToAdditionalPlayer(
			string loginId, string email, string password, 
			string gameId, 
			PlatformType platform, string store,
			AssociateEmailToAdditionalPlayerMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// Links an email login to another player record for the given game, platform and
			// store.
			var msg = new AssociateEmailToAdditionalPlayerMessage(loginId, email, password, gameId, platform, store);

			if (timeoutInSeconds != null && deleg != null)
				msg.Send(deleg, timeoutInSeconds.Value);
			else if (timeoutInSeconds != null)
				msg.Send(timeoutInSeconds.Value);
			else if (deleg != null)
				msg.Send(deleg);
			else
				msg.Send();
			
			return msg;
		}

		/// <summary>
		/// Associates a Facebook account with a player.
		/// </summary>
		/// <param name="loginId">
		/// The current player ID
		/// </param>
		/// <param name="accessToken">
		/// The access token returned by Facebook.
		/// </param>
		/// <param name="clientId">
		/// The client ID (App ID) of a game in Facebook.
		/// </param>
		/// <param name="clientSecret">
		/// The client secret (App Secret) of a game in Facebook.
		/// </param>
		public static
			AssociateFacebookToAdditionalPlayerMessage AssociateFacebookToAdditionalPlayer(
			string loginId, string accessToken, string clientId, string clientSecret, 
			string gameId, 
			PlatformType platform, string store,
			AssociateFacebookToAdditionalPlayerMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// The Facebook client secret is sent in the request along with the access token.
			var msg = new AssociateFacebookToAdditionalPlayerMessage(loginId, accessToken, clientId, clientSecret, gameId, platform, store);

			if (timeoutInSeconds != null && deleg != null)
				msg.Send(deleg, timeoutInSeconds.Value);
			else if (timeoutInSeconds != null)
				msg.Send(timeoutInSeconds.Value);
			else if (deleg != null)
				msg.Send(deleg);
			else
				msg.Send();
			
			return msg;
		}

		/// <summary>
		/// Authenticate a player through an email and a password
		/// </summary>
		/// <returns>
		/// Returns a JSON Structure with the following fields
		/// Id: The generated Session Id. Use this to talk to Telbeto
		/// RouterEndpoint: The ip/port of the router endpoint to connect to
		/// RouterEndpointSSL: The ip/port of the router endpoint SSL to connect to. If the port is 443 or an empty string
		/// the connection does not specify a port and defaults to 443
		/// PlayerId: The unique id of the player. This is the actual player id. The loginId will wither be converted to the player id 
		/// or create a player if needed
		/// </returns>
		/// <param name='loginId'>
		/// The player id to authenticate with. If the player exists the playerId is converted to the actual playerId and loaded.
		/// Otherwise the player id has a player created with the playerid
		/// </param>
		/// <param name='email'>
		/// The email to login with. If the email does not exist in the DB then a new player is created with the email as the 
		/// playerId
		/// </param>
		/// <param name='password'>
		/// If a player with this email does not exist then it is created with this password.
		/// If a player with this email does exist it will authenticate with this password.
		/// </param>
		/// <param name='gameId'>
		/// Game identifier.
		/// </param>
		public static
			AuthenticateEmailPlayerMessage AuthenticateEmailPlayer(
			string loginId, string email, string password, 
			string gameId, 
			PlatformType platform, string store,
			AuthenticateEmailPlayerMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// If the email is new, the server may create a player with it, so this call can act as
			// registration.
			var msg = new AuthenticateEmailPlayerMessage(loginId, email, password, gameId, platform, store);

			if (timeoutInSeconds != null && deleg != null)
				msg.Send(deleg, timeoutInSeconds.Value);
			else if (timeoutInSeconds != null)
				msg.Send(timeoutInSeconds.Value);
			else if (deleg != null)
				msg.Send(deleg);
			else
				msg.Send();
			
			return msg;
		}

		/// <summary>
		/// Authenticate a player through their Facebook access token
		/// </summary>
		/// <returns>
		/// Returns a JSON Structure with the following fields
		/// Id: The generated Session Id. Use this to talk to Telbeto
		/// RouterEndpoint: The ip/port of the router endpoint to connect to
		/// RouterEndpointSSL: The ip/port of the router endpoint SSL to connect to. If the port is 443 or an empty string
		/// the connection does not specify a port and defaults to 443
		/// PlayerId: The unique id of the player. This is the actual player id. The loginId will wither be converted to the player id 
		/// or create a player if needed
		/// </returns>
		/// <param name='loginId'>
		/// The player id to authenticate with. If the player exists the playerId is converted to the actual playerId and loaded.
		/// Otherwise the player id has a player created with the playerid
		/// </param>
		/// <param name='accessToken'>
		/// The player will be authenticated using this accessToken
		/// </param>
		public static
			AuthenticateFacebookPlayerMessage AuthenticateFacebookPlayer(
			string loginId, string accessToken, string clientId, string clientSecret, 
			string gameId, 
			PlatformType platform, string store,
			AuthenticateFacebookPlayerMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// Sends the Facebook token with the app's client id and secret for the given game,
			// platform and store.
			var msg = new AuthenticateFacebookPlayerMessage(loginId, accessToken, clientId, clientSecret, gameId, platform, store);

			if (timeoutInSeconds != null && deleg != null)
				msg.Send(deleg, timeoutInSeconds.Value);
			else if (timeoutInSeconds != null)
				msg.Send(timeoutInSeconds.Value);
			else if (deleg != null)
				msg.Send(deleg);
			else
				msg.Send();
			
			return msg;
		}

		/// <summary>
		/// Password sign-in by login id for the given game, platform and store.
		/// </summary>
		public static 
			AuthenticatePlayerMessage AuthenticatePlayer(
			string loginId, string password, 
			string gameId, 
			PlatformType platform, string store,
			AuthenticatePlayerMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// The password is passed into the request as given; nothing is hashed here.
			var msg = new AuthenticatePlayerMessage(loginId, password, gameId, platform, store);

			if (timeoutInSeconds != null && deleg != null)
				msg.Send(deleg, timeoutInSeconds.Value);
			else if (timeoutInSeconds != null)
				msg.Send(timeoutInSeconds.Value);
			else if (deleg != null)
				msg.Send(deleg);
			else
				msg.Send();
			
			return msg;
		}

		/// <summary>
		/// Authenticates a player based on their session ID.
		/// </summary>
		/// <returns>
		/// Returns a JSON Structure with the following fields
		/// RouterEndpoint: The ip/port of the router endpoint to connect to
		/// RouterEndpointSSL: The ip/port of the router endpoint SSL to connect to. If the port is 443 or an empty string
		/// the connection does not specify a port and defaults to 443
		/// playerId: The unique id of the player
		/// </returns>
		/// <param name='loginId'>
		/// The player id to authenticate with.
		/// </param>
		/// <param name='sessionId'>
		/// The session id to authenticate with.
		/// </param>
		public static
			AuthenticateSessionMessage AuthenticateSession(string loginId, string sessionId, 
			string gameId, 
			AuthenticateSessionMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// Reuses an existing session id so the player need not send credentials again.
			var msg = new AuthenticateSessionMessage(loginId, sessionId, gameId);

			if (timeoutInSeconds != null && deleg != null)
				msg.Send(deleg, timeoutInSeconds.Value);
			else if (timeoutInSeconds != null)
				msg.Send(timeoutInSeconds.Value);
			else if (deleg != null)
				msg.Send(deleg);
			else
				msg.Send();
			
			return msg;
		}

		/// <summary>
		/// Associates a nickname with a player.
		/// </summary>
		/// <returns>
		/// Returns <see cref="JSON"/> with the new Nickname on success. IF failure Success is set
		/// to false and the error code is set to one of the following errors.
		/// -ErrorCode.All_NICKNAME_NOT_AVAILABLE = "ALL_NICKNAME_NOT_AVAILABLE",
		/// -ErrorCode.GS_ILLEGAL_NICKNAME = "GS_ILLEGAL_NICKNAME",
		/// -ErrorCode.GS_NICKNAME_ALREADY_EXISTS = "GS_NICKNAME_ALREADY_EXISTS",
		/// -ErrorCode.GS_NICKNAME_NOT_CHANGED = "GS_NICKNAME_NOT_CHANGED",
		/// -ErrorCode.GS_NO_NICKNAME = "GS_NO_NICKNAME",
		/// -ErrorCode.GS_TOO_MANY_REQUESTS = "GS_TOO_MANY_REQUESTS",
		/// </returns>
		/// <param name='currentName'>
		/// ID of player if you You can use an empty string to change your own nickname.
		/// otherwise to change another player's nickname by their unique Player id.
		/// </param>
		/// <param name='proposedName'>
		/// The new nickname
		/// </param>
		public static 
			ChangeNickNameMessage ChangeNickName(string currentName, string proposedName,
			ChangeNickNameMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// Per the doc above, an empty currentName targets the caller's own nickname.
			var msg = new ChangeNickNameMessage(currentName, proposedName);

			if (timeoutInSeconds != null && deleg != null)
				msg.Send(deleg, timeoutInSeconds.Value);
			else if (timeoutInSeconds != null)
				msg.Send(timeoutInSeconds.Value);
			else if (deleg != null)
				msg.Send(deleg);
			else
				msg.Send();
			
			return msg;
		}

		/// <summary>
		/// Creates a new player
		/// </summary>
		/// <returns>
		/// Returns a JSON Structure with the following fields
		/// playerId: The generated unique player id
		/// </returns>
		/// <param name='loginId'>
		/// The player id to create this will be overwritten on next login
		/// </param>
		/// <param name='password'>
		/// The new password.
		/// </param>
		public static 
			CreatePlayerMessage CreatePlayer(string loginId, string password,
			string gameId,
			PlatformType platform, string store,
			CreatePlayerMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// The server generates the real player id; loginId is only provisional.
			var msg = new CreatePlayerMessage(loginId, password, gameId, platform, store);

			if (timeoutInSeconds != null && deleg != null)
				msg.Send(deleg, timeoutInSeconds.Value);
			else if (timeoutInSeconds != null)
				msg.Send(timeoutInSeconds.Value);
			else if (deleg != null)
				msg.Send(deleg);
			else
				msg.Send();
			
			return msg;
		}

		/// <summary>
		/// Sends a new random password to an email address associated with a player.
		/// </summary>
		/// <returns>
		/// Returns success True or False.
		/// </returns>
		/// <param name='email'>
		/// An email address associated with a player.
		/// </param>
		public static 
			ForgotEmailPasswordMessage ForgotEmailPassword(string email, 
			string gameId, 
			string languageCode,
			ForgotEmailPasswordMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// languageCode picks the language of the reset email; the overload below leaves it
			// out.
			var msg = new ForgotEmailPasswordMessage(email, gameId, languageCode);

			if (timeoutInSeconds != null && deleg != null)
				msg.Send(deleg, timeoutInSeconds.Value);
			else if (timeoutInSeconds != null)
				msg.Send(timeoutInSeconds.Value);
			else if (deleg != null)
				msg.Send(deleg);
			else
				msg.Send();
			
			return msg;
		}

		/// <summary>
		/// Same as the overload above but without a language code, leaving the language to the
		/// request's default.
		/// </summary>
		public static 
			ForgotEmailPasswordMessage ForgotEmailPassword(string email, 
			string gameId,
			ForgotEmailPasswordMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// This constructor form has no languageCode argument.
			var msg = new ForgotEmailPasswordMessage(email, gameId);

			if (timeoutInSeconds != null && deleg != null)
				msg.Send(deleg, timeoutInSeconds.Value);
			else if (timeoutInSeconds != null)
				msg.Send(timeoutInSeconds.Value);
			else if (deleg != null)
				msg.Send(deleg);
			else
				msg.Send();
			
			return msg;
		}

		/// <summary>
		/// Register an email player with the specified username, email, password, gameId
		/// </summary>
		/// <returns>
		/// Returns a JSON Structure with the following fields
		/// RouterEndpoint: The ip/port of the router endpoint to connect to
		/// RouterEndpointSSL: The ip/port of the router endpoint SSL to connect to. If the port is 443 or an empty string
		/// the connection does not specify a port and defaults to 443
		/// playerId: The unique id of the player
		/// </returns>
		/// <param name='loginId'>
		/// The player id to register with. If the player does not exists then the playerId is converted to the actual playerId and a new playere created if needed
		/// </param>
		/// <param name='email'>
		/// The email to login with. If the email does not exist in the DB then a new player is created with the email as the 
		/// playerId
		/// </param>
		/// <param name='password'>
		/// If a player with this email does not exist then it is created with this password.
		/// If a player with this email does exist it will authenticate with this password.
		/// </param>
		/// <param name='gameId'>
		/// Game identifier.
		/// </param>
		public static 
			RegisterEmailPlayerMessage RegisterEmailPlayer(string loginId, string email, 
			string password, string gameId,
			RegisterEmailPlayerMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// Unlike AuthenticateEmailPlayer, this takes no platform or store.
			var msg = new RegisterEmailPlayerMessage(loginId, email, password, gameId);

			if (timeoutInSeconds != null && deleg != null)
				msg.Send(deleg, timeoutInSeconds.Value);
			else if (timeoutInSeconds != null)
				msg.Send(timeoutInSeconds.Value);
			else if (deleg != null)
				msg.Send(deleg);
			else
				msg.Send();
			
			return msg;
		}

		/// <summary>
		/// Register a facebook player with the specified facebook access token, client Id, client secret, and gameId
		/// </summary>
		/// <returns>
		/// Returns a JSON Structure with the following fields
		/// RouterEndpoint: The ip/port of the router endpoint to connect to
		/// RouterEndpointSSL: The ip/port of the router endpoint SSL to connect to. If the port is 443 or an empty string
		/// the connection does not specify a port and defaults to 443
		/// playerId: The unique id of the player
		/// </returns>
		/// <param name='loginId'>
		/// The player id to authenticate with. If the player does not exists then the playerId is converted to the actual playerId and a new playere created if needed
		/// </param>
		/// <param name='accessToken'>
		/// The player will be authenticated using this accessToken
		/// </param>
		public static 
			RegisterFacebookPlayerMessage RegisterFacebookPlayer(string loginId, 
			string accessToken, string clientId, string clientSecret, string gameId,
			RegisterFacebookPlayerMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// Unlike AuthenticateFacebookPlayer, this takes no platform or store.
			var msg = new RegisterFacebookPlayerMessage(loginId, accessToken, clientId, clientSecret, gameId);

			if (timeoutInSeconds != null && deleg != null)
				msg.Send(deleg, timeoutInSeconds.Value);
			else if (timeoutInSeconds != null)
				msg.Send(timeoutInSeconds.Value);
			else if (deleg != null)
				msg.Send(deleg);
			else
				msg.Send();
			
			return msg;
		}

		/// <summary>
		/// Requests a new push notification token so a device can receive manually created or other system notifications.
		/// </summary>
		/// <param name="deviceUDID">
		/// Unique device UDID.
		/// </param>
		/// <param name="pushNotificationDeviceToken">
		/// Device token given out by Apple/Google to be used for push notifications from their servers.
		/// </param>
		/// <param name="tags">
		/// A list of tags that can be used to target the device in future messages. Attribute names cannot be empty.
		/// </param>
		public static 
			RegisterPushNotificationTokenMessage RegisterPushNotificationToken(string deviceUDID, 
			string pushNotificationDeviceToken, List<string> tags,
			RegisterPushNotificationTokenMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// The push token must be registered before pushes sent to this player can reach the
			// device.
			var msg = new RegisterPushNotificationTokenMessage(deviceUDID, pushNotificationDeviceToken, tags);

			if (timeoutInSeconds != null && deleg != null)
				msg.Send(deleg, timeoutInSeconds.Value);
			else if (timeoutInSeconds != null)
				msg.Send(timeoutInSeconds.Value);
			else if (deleg != null)
				msg.Send(deleg);
			else
				msg.Send();
			
			return msg;
		}

		/// <summary>
		/// Updates the password associated with an email address.
		/// </summary>
		/// <returns>
		/// Returns success true or false.
		/// </returns>
		/// <param name='email'>
		/// An email address associated with a player.
		/// </param>
		/// <param name='oldPassword'>
		/// The password currently associated with the player. This password must match the current one.
		/// To override the current password use ForgotEmailPassword instead and it will generate a new random password.
		/// </param>
		/// <param name='newPassword'>
		/// The password to associate with the player.
		/// </param>
		public static 
			UpdateEmailPasswordMessage UpdateEmailPassword(string email, 
			string oldPassword, string newPassword, string gameId,
			UpdateEmailPasswordMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// oldPassword must match the current one; use ForgotEmailPassword to reset without it.
			var msg = new UpdateEmailPasswordMessage(email, oldPassword, newPassword, gameId);

			if (timeoutInSeconds != null && deleg != null)
				msg.Send(deleg, timeoutInSeconds.Value);
			else if (timeoutInSeconds != null)
				msg.Send(timeoutInSeconds.Value);
			else if (deleg != null)
				msg.Send(deleg);
			else
				msg.Send();
			
			return msg;
		}

		#endregion
	}
}
