/*
 * Builds a push-token registration request from a device id, token and tags, or takes a ready
 * request, and sends it through the base message. The chosen callback is stored before sending,
 * then called with this message after the base completion step.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the register push notification token request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class RegisterPushNotificationTokenMessage : TelbetoMessage<RegisterPushNotificationTokenRequest, RegisterPushNotificationTokenResponse>
	{
		public delegate void OnResponse(RegisterPushNotificationTokenMessage registerPushNotificationTokenMessage);

		public RegisterPushNotificationTokenMessage.OnResponse onResponse;

		public RegisterPushNotificationTokenMessage(string deviceUDID, string pushNotificationDeviceToken, List<string> tags) : this(new RegisterPushNotificationTokenRequest(deviceUDID, pushNotificationDeviceToken, tags))
		{
		}

		public RegisterPushNotificationTokenMessage(RegisterPushNotificationTokenRequest req) : base(req)
		{
		}

		public void Send(RegisterPushNotificationTokenMessage.OnResponse deleg)
		{
			// Set before base.Send so the callback is in place for whatever completion follows; a
			// later Send replaces it.
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(RegisterPushNotificationTokenMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			base.CompleteRequest();
			if (this.onResponse != null)
			{
				this.onResponse(this);
			}
		}
	}
}
