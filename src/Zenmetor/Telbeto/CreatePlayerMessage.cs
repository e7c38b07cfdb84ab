using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the create player request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class CreatePlayerMessage : TelbetoMessage<CreatePlayerRequest, CreatePlayerResponse>
	{
		public delegate void OnResponse(CreatePlayerMessage createPlayerMessage);

		public CreatePlayerMessage.OnResponse onResponse;

		public CreatePlayerMessage(string loginId, string password, string gameId, PlatformType platform, string store) : this(new CreatePlayerRequest(loginId, password, gameId, platform, store))
		{
		}

		public CreatePlayerMessage(CreatePlayerRequest req) : base(req)
		{
		}

		public void Send(CreatePlayerMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(CreatePlayerMessage.OnResponse deleg, float timeout)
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
