using System;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Sent by the server once the player is authorized, naming the edge server that serves it.
	/// </summary>
	public class PlayerAuthorized : AbstractTelbetoMessage
	{
		public PlayerAuthorized()
		{
		}

		public string playerId
		{
			get;
			set;
		}

		public string edgeServerAddress
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "PlayerAuthorized: " +
				"\n  playerId: " + playerId +
				"\n  edgeServerAddress: " + edgeServerAddress +
				"\n  passthrough: " + passthrough;
		}
	}
}
