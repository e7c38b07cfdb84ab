/*
 * Builds a push notification request for a list of players and sends it through the base
 * TelbetoMessage. The full form also takes localization keys, a launch image, a display number and
 * a sound; the short form takes only the message, tags, custom data and scheduled times. The
 * message hands itself to onResponse on completion.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the send player push notification request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class SendPlayerPushNotificationMessage : TelbetoMessage<SendPlayerPushNotificationRequest, SendPlayerPushNotificationResponse>
	{
		public delegate void OnResponse(SendPlayerPushNotificationMessage sendPlayerPushNotificationMessage);

		public SendPlayerPushNotificationMessage.OnResponse onResponse;

		public SendPlayerPushNotificationMessage(List<string> playerIds, string message, string localizedViewButtonKey, string localizedMessageKey, string[] localizedMessageKeyArgs, string launchImage, int displayNumber, string soundFileName, List<string> tags, Dictionary<string, string> customData, List<DateTime> scheduledTime) : this(new SendPlayerPushNotificationRequest(playerIds, message, localizedViewButtonKey, localizedMessageKey, localizedMessageKeyArgs, launchImage, displayNumber, soundFileName, tags, customData, scheduledTime))
		{
		}

		/// <summary>
		/// The short form calls SendPlayerPushNotificationRequest's five-argument constructor, and
		/// whatever that constructor sets for the omitted fields is what gets sent.
		/// </summary>
		public SendPlayerPushNotificationMessage(List<string> playerIds, string message, List<string> tags, Dictionary<string, string> customData, List<DateTime> scheduledTime) : this(new SendPlayerPushNotificationRequest(playerIds, message, tags, customData, scheduledTime))
		{
		}

		public SendPlayerPushNotificationMessage(SendPlayerPushNotificationRequest req) : base(req)
		{
		}

		public void Send(SendPlayerPushNotificationMessage.OnResponse deleg)
		{
			// Stored first, so it is in place before any completion; calling Send again replaces
			// it.
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(SendPlayerPushNotificationMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			// The callback runs after the base completes, and only if one is set.
			base.CompleteRequest();
			if (this.onResponse != null)
			{
				this.onResponse(this);
			}
		}
	}
}
