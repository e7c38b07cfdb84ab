/*
 * Wraps a CustomGameServerMessageRequest built from a payload and a cgsId. Each Send overload
 * records a callback that CompleteRequest invokes with this message after the base completion
 * step. ValidateRequest rejects the request only when cgsId is null.
 */
using System;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Custom game server message message.
	/// </summary>
	public class CustomGameServerMessageMessage : TelbetoMessage<CustomGameServerMessageRequest, CustomGameServerMessageResponse>
	{
		/// <summary>
		/// Each callback-taking Send overwrites this field, so only the most recent delegate is
		/// called on completion.
		/// </summary>
		public OnResponse onResponse;

		public CustomGameServerMessageMessage(Object payload, string cgsId) : this(new CustomGameServerMessageRequest(payload, cgsId)) {}

		public CustomGameServerMessageMessage(CustomGameServerMessageRequest req) : base(req)
		{
		}

		public void Send(OnResponse deleg)
		{
			onResponse = deleg;
			Send();
		}

		public void Send(OnResponse deleg, float timeout)
		{
			onResponse = deleg;
			Send(timeout);
		}

		protected override void CompleteRequest ()
		{
			base.CompleteRequest();
			if (onResponse != null)
				onResponse(this);
		}

		protected override bool ValidateRequest()
		{
			// The payload is not checked, so a null payload still passes validation.
			if (request.cgsId == null) return false;
			
			return true;
		}
		public delegate void OnResponse(CustomGameServerMessageMessage customGameServerMessageMessage);
	}
}
