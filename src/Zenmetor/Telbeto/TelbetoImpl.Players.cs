using System;
using System.Collections.Generic;
using zenmetor.Telbeto.Internal;

namespace zenmetor.Telbeto
{
	public sealed partial class TelbetoImpl : Telbeto
	{
		#region Telbeto Methods

		#region Player Methods
		
		/// <summary>
		/// Delete the request attributes for the currently logged in player.
		/// </summary>
		/// <param name='playerId'>
		/// playerId
		/// </param>
		/// <param name='attributeNames'>
		/// attribute names
		/// </param>
		public override DeleteAttributesMessage DeleteAttributes(string playerId, List<string> attributeNames, 
			DeleteAttributesMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// Any exception thrown while building or sending the message is logged here and the
			// caller gets null instead of a message, so callers must check for null.
			try
			{
				var msg = new DeleteAttributesMessage(playerId, attributeNames);

				// The four branches cover every mix of callback and timeout; the timeout is passed
				// only when one was given, so the message's default applies otherwise.
				if (timeoutInSeconds != null && deleg != null)
					msg.Send(deleg, timeoutInSeconds.Value);
				else if (timeoutInSeconds != null)
					msg.Send(timeoutInSeconds.Value);
				else if (deleg != null)
					msg.Send(deleg);
				else
					msg.Send();
				
				// The message is returned right after sending, before any response arrives; its
				// result fields are filled in later.
				return msg;
			}
			catch (Exception e)
			{
				// Environment.StackTrace records where the log call was made, which adds to the
				// exception's own trace.
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Get all the attributes for the currently logged in player.
		/// </summary>
		/// <param name='playerId'>
		/// playerId
		/// </param> 
		public override GetAllAttributesMessage GetAllAttributes(string playerId,
			GetAllAttributesMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// Same pattern as DeleteAttributes: failures are logged and null is returned.
			try
			{
				var msg = new GetAllAttributesMessage(playerId);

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
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Get all the attributes for multiple players.
		/// </summary>
		/// <param name='playerIds'>
		/// Player identifiers
		/// </param>
		/// <param name='attributeNames'>
		/// Attribute names to query for each player. Attribute names cannot be empty. If a player does not have one of the attributes only the
		/// attributes that the player does have are returned in the result set.
		/// </param> 
		public override GetAttributesForPlayersMessage GetAttributesForPlayers(List<string> playerIds, List<string> attributeNames,
			GetAttributesForPlayersMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// Failures while building or sending are logged and turned into a null return.
			try
			{
				var msg = new GetAttributesForPlayersMessage(playerIds, attributeNames);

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
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Get the requested attributes for the currently logged in player.
		/// </summary>
		/// <param name='playerId'>
		/// playerId
		/// </param> 
		public override GetAttributesMessage GetAttributes(string playerId, List<string> attributeNames,
			GetAttributesMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// Failures while building or sending are logged and turned into a null return.
			try
			{
				var msg = new GetAttributesMessage(playerId, attributeNames);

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
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Get the players currencies
		/// </summary>
		public override GetCurrenciesMessage GetCurrencies(
			GetCurrenciesMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// No arguments are needed; the request builds itself from the current session.
			// Failures give null.
			try
			{
				var msg = new GetCurrenciesMessage();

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
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Gets the online state of the specified players.
		/// </summary>
		/// <param name='playerIds'>
		/// Player identifiers
		/// </param>
		public override GetPlayersOnlineMessage GetPlayersOnline(List<string> playerIds, 
			GetPlayersOnlineMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// Failures while building or sending are logged and turned into a null return.
			try
			{
				var msg = new GetPlayersOnlineMessage(playerIds);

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
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Searches for a player by a particular credentialType or sub string of credentialType
		/// </summary>
		/// <param name='playerCredentialType'>
		/// Player credential type
		/// </param>
		/// <param name='identifiers'>
		/// The string ids to search for
		/// </param> 
		public override SearchForPlayersMessage SearchForPlayers(PlayerCredentialType playerCredentialType, List<string> identifiers, int maxPlayersToReturn,
			SearchForPlayersMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// maxPlayersToReturn is passed through unchanged; any limit on it is applied past this
			// call. Failures give null.
			try
			{
				var msg = new SearchForPlayersMessage(playerCredentialType, identifiers, maxPlayersToReturn);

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
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Sends a manually created push notification to the specified destinations.
		/// </summary>
		/// <param name="playerIds">
		/// The recipients of the notification. Players must be registered to see push notifications.
		/// In order to register for push notifications on the device call the telbeto method RegisterPushNotificationToken()
		/// prior to sending a notification.
		/// </param>
		/// <param name="message">
		/// The message to send in the notification.
		/// </param>
		public override SendPlayerPushNotificationMessage SendPlayerPushNotification(List<string> playerIds, string message, string localizedViewButtonKey, string localizedMessageKey,
			string[] localizedMessageKeyArgs, string launchImage, int displayNumber,
			string soundFileName, List<string> tags, Dictionary<string, string> customData, List<DateTime> scheduledTime,
			SendPlayerPushNotificationMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// This overload carries the full set of notification fields, including localization
			// keys, badge number and sound.
			try
			{
				var msg = new SendPlayerPushNotificationMessage(playerIds, message, localizedViewButtonKey, localizedMessageKey, localizedMessageKeyArgs, launchImage, displayNumber, soundFileName, tags, customData, scheduledTime);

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
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Unlike the other player methods this overload has no try/catch, so exceptions from
		/// building or sending reach the caller instead of becoming a null return.
		/// </summary>
		public override SendPlayerPushNotificationMessage SendPlayerPushNotification(List<string> playerIds, string message,
			List<string> tags, Dictionary<string, string> customData, List<DateTime> scheduledTime,
			SendPlayerPushNotificationMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			var msg = new SendPlayerPushNotificationMessage(playerIds, message, tags, customData, scheduledTime);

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
		/// Sets multiple attributes for existing players
		/// </summary>
		/// <param name='playerAndAttributes'>
		/// List of players with their attributes
		/// </param>
		public override SetAttributesForPlayersMessage SetAttributesForPlayers(List<PlayerAndAttributes> playerAndAttributes,
			SetAttributesForPlayersMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// Failures while building or sending are logged and turned into a null return.
			try
			{
				var msg = new SetAttributesForPlayersMessage(playerAndAttributes);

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
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Sets multiple attributes for an existing player.
		/// All documents within the specified collection-key, that contain instances of the attribute, are updated
		/// </summary>
		/// <param name='attributes'>
		/// List of attributes
		/// </param>
		public override SetAttributesMessage SetAttributes(string playerId, List<PlayerAttribute> attributes, 
			SetAttributesMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// Failures while building or sending are logged and turned into a null return.
			try
			{
				var msg = new SetAttributesMessage(playerId, attributes);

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
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Set the players currencies
		/// </summary>
		public override SetCurrenciesMessage SetCurrencies(List<Currency> currencies, 
			SetCurrenciesMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// Failures while building or sending are logged and turned into a null return.
			try
			{
				var msg = new SetCurrenciesMessage(currencies);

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
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Validate an in-app purchase.
		/// </summary>
		/// <param name='receipt'>
		/// Receipt. (The signature is no longer required for iOS apps.)
		/// </param> 
		public override ValidateInAppPurchaseMessage ValidateInAppPurchase(string receipt,
			ValidateInAppPurchaseMessage.OnResponse deleg,
			float? timeoutInSeconds)
		{
			// Only the receipt string is sent; no signature goes with it. Failures give null.
			try
			{
				var msg = new ValidateInAppPurchaseMessage(receipt);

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
			catch (Exception e)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
				return null;
			}
		}

		#endregion
		#endregion

		#region Events/Notifications
		public delegate void OnDisconnectedDelegateInternal();
		public delegate void OnResetDelegate(bool success);

		/// <summary>
		/// One handler serves every subscribed notification type and sends each object to the event
		/// that matches its runtime type.
		/// </summary>
		private void OnNotification(object o)
		{
			try
			{
				// Every notification is logged before dispatch, whether or not a handler is
				// attached.
				TelbetoClient.Instance.LogMessage("[TelbetoImpl] Received " + o.ToString(), LogLevel.LOG_LEVEL_INFO);
				// Each check is separate, not else-if, so an object matching more than one type
				// would reach every matching event.
				if (o is CustomGameServerNotification && onCustomGameServer != null) onCustomGameServer((CustomGameServerNotification)o);
				if (o is ReceivePrivateMessageNotification && onReceivePrivateMessage != null) onReceivePrivateMessage((ReceivePrivateMessageNotification)o);
				if (o is ReceiveRoomMessageNotification && onReceiveRoomMessage != null) onReceiveRoomMessage((ReceiveRoomMessageNotification)o);
				if (o is GroupAttributesModifiedNotification && onGroupAttributesModified != null) onGroupAttributesModified((GroupAttributesModifiedNotification)o);
				if (o is GroupInviteNotification && onGroupInvite != null) onGroupInvite((GroupInviteNotification)o);
				if (o is GroupMembershipModifiedNotification && onGroupMembershipModified != null) onGroupMembershipModified((GroupMembershipModifiedNotification)o);
				if (o is GroupStateModifiedNotification && onGroupStateModified != null) onGroupStateModified((GroupStateModifiedNotification)o);
				if (o is MailMessageNotification && onMailMessage != null) onMailMessage((MailMessageNotification)o);
			}
			catch (Exception e)
			{
				// An exception thrown by a handler is caught and logged, so one failing subscriber
				// never takes down the notification loop.
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
			}
		}

		/// <summary>
		/// Every type that OnNotification dispatches must be subscribed here, or its event will
		/// never fire.
		/// </summary>
		void RegisterNotifications()
		{
			try
			{
				// All subscriptions go to the same OnNotification callback.
				TelbetoClient.Instance.SubscribeToMessage(typeof(CustomGameServerNotification), OnNotification);
				TelbetoClient.Instance.SubscribeToMessage(typeof(ReceivePrivateMessageNotification), OnNotification);
				TelbetoClient.Instance.SubscribeToMessage(typeof(ReceiveRoomMessageNotification), OnNotification);
				TelbetoClient.Instance.SubscribeToMessage(typeof(GroupAttributesModifiedNotification), OnNotification);
				TelbetoClient.Instance.SubscribeToMessage(typeof(GroupInviteNotification), OnNotification);
				TelbetoClient.Instance.SubscribeToMessage(typeof(GroupMembershipModifiedNotification), OnNotification);
				TelbetoClient.Instance.SubscribeToMessage(typeof(GroupStateModifiedNotification), OnNotification);
				TelbetoClient.Instance.SubscribeToMessage(typeof(MailMessageNotification), OnNotification);
			}
			catch (Exception e)
			{
				// If one subscription throws, the ones after it are skipped, so some events may
				// never fire.
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
			}
		}
		#endregion
	}
}
