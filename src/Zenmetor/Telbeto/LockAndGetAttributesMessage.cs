using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the lock and get attributes request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class LockAndGetAttributesMessage : TelbetoMessage<LockAndGetAttributesRequest, LockAndGetAttributesResponse>
	{
		public delegate void OnResponse(LockAndGetAttributesMessage lockAndGetAttributesMessage);

		public LockAndGetAttributesMessage.OnResponse onResponse;

		public LockAndGetAttributesMessage(List<string> attributeNames, int lockDurationSeconds, bool optimisticLocking, List<string> playerIds) : this(new LockAndGetAttributesRequest(attributeNames, lockDurationSeconds, optimisticLocking, playerIds))
		{
		}

		public LockAndGetAttributesMessage(LockAndGetAttributesRequest req) : base(req)
		{
		}

		public void Send(LockAndGetAttributesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(LockAndGetAttributesMessage.OnResponse deleg, float timeout)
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
