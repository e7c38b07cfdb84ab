using System;
using zenmetor.Telbeto.Internal;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Signs the device's player in by its login id; a login id the server does not know gets a new
	/// player. On success the player's info and the DEVICE login are kept in Telbeto.Instance, on
	/// failure the error; either way the caller is told once.
	/// </summary>
	public class AuthenticatePlayerFlow
	{
		public delegate void OnAuthenticated(bool success);

		private readonly OnAuthenticated _onAuthenticated;

		public AuthenticatePlayerFlow(OnAuthenticated onAuthenticated)
		{
			_onAuthenticated = onAuthenticated;
		}

		public void Start(string loginId, string gameId, PlatformType platform, string store)
		{
			TelbetoInternal.AuthenticatePlayer(loginId, loginId, gameId, platform, store, message =>
			{
				if (!message.succeeded && message.response.errorType == ErrorType.PLAYER_NOT_FOUND)
				{
					TelbetoInternal.CreatePlayer(loginId, loginId, gameId, platform, store, created => Finish(created.succeeded, created.response, created.response.playerInfo), null);
					return;
				}
				Finish(message.succeeded, message.response, message.response.playerInfo);
			}, null);
		}

		private void Finish(bool success, AbstractTelbetoResponseMessage response, PlayerInfo playerInfo)
		{
			if (success)
			{
				Telbeto.Instance.playerInfo = playerInfo;
				Telbeto.Instance.loginType = LoginType.DEVICE;
				Telbeto.Instance.loginError = ErrorType.NO_ERROR;
				Telbeto.Instance.loginErrorDescription = null;
			}
			else
			{
				Telbeto.Instance.loginError = response.errorType;
				Telbeto.Instance.loginErrorDescription = response.description;
			}
			_onAuthenticated(success);
		}
	}
}
