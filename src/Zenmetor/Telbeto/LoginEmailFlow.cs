/*
 * Each public method starts one email request through TelbetoInternal with the current loginId and
 * routes its completion to Finish. Finish updates Telbeto.Instance and then calls the caller back.
 * The flow holds only the game id, platform and store given at construction, so one instance can
 * run any number of attempts.
 */
using System;
using zenmetor.Telbeto.Internal;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Signs in, registers or associates an email login on a connected client. On success the
	/// player's info, the EMAIL login and the address are kept in Telbeto.Instance, on failure the
	/// error; either way the caller is told once.
	/// </summary>
	public class LoginEmailFlow
	{
		public delegate void OnEmailLoginCompleteDelegate(bool success);

		private readonly string _gameId;
		private readonly PlatformType _platform;
		private readonly string _store;

		public LoginEmailFlow(string gameId, PlatformType platform, string store)
		{
			_gameId = gameId;
			_platform = platform;
			_store = store;
		}

		public void LoginEmailPlayer(string email, string password, OnEmailLoginCompleteDelegate onComplete)
		{
			// loginId is read when the call is made, not when the flow was built.
			TelbetoInternal.AuthenticateEmailPlayer(Telbeto.Instance.loginId, email, password, _gameId, _platform, _store,
				message => Finish(email, message.succeeded, message.response, message.response.playerInfo, onComplete), null);
		}

		public void RegisterEmailPlayer(string email, string password, OnEmailLoginCompleteDelegate onComplete)
		{
			// Registration passes neither platform nor store.
			TelbetoInternal.RegisterEmailPlayer(Telbeto.Instance.loginId, email, password, _gameId,
				message => Finish(email, message.succeeded, message.response, message.response.playerInfo, onComplete), null);
		}

		public void AssociateEmailToAdditionalPlayer(string email, string password, OnEmailLoginCompleteDelegate onComplete)
		{
			TelbetoInternal.AssociateEmailToAdditionalPlayer(Telbeto.Instance.loginId, email, password, _gameId, _platform, _store,
				message => Finish(email, message.succeeded, message.response, message.response.playerInfo, onComplete), null);
		}

		private void Finish(string email, bool success, AbstractTelbetoResponseMessage response, PlayerInfo playerInfo, OnEmailLoginCompleteDelegate onComplete)
		{
			if (success)
			{
				Telbeto.Instance.playerInfo = playerInfo;
				Telbeto.Instance.loginType = LoginType.EMAIL;
				Telbeto.Instance.emailAddress = email;
				Telbeto.Instance.loginError = ErrorType.NO_ERROR;
				// Set to null so the error text from an earlier failed attempt does not remain
				// after a success.
				Telbeto.Instance.loginErrorDescription = null;
			}
			else
			{
				// On failure, playerInfo, loginType and emailAddress keep whatever an earlier
				// success stored.
				Telbeto.Instance.loginError = response.errorType;
				Telbeto.Instance.loginErrorDescription = response.description;
			}
			// Called after the singleton is updated, so the callback can read the new state.
			// onComplete is invoked without a null check, so it must not be null.
			onComplete(success);
		}
	}
}
