/*
 * Posts the player's identity as JSON to the configured identity endpoint: the game id, the player
 * id and two device accounts. It sends once in StartUp, then again each time the Facebook login
 * state becomes LoggedIn. The login handler is removed in ShutDown. StartUp reads the endpoint URL
 * before the first Send, which builds the request address from it. Nothing is sent while
 * Env.props.Online is false. Request failures are caught and dropped, and the response is not
 * used.
 */
using Zenmetor.AOps;

namespace Services
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using Zenmetor.ContractKiller3.AOps;
	using Zenmetor.Facebook;
	using Zenmetor.JSON;

	public class CIDS : Service
	{
		/// <summary>
		/// Request body. Here only DEVICE_ANALYTICS and DEVICE_STUDIO_ID accounts are filled in,
		/// and credentials is sent empty.
		/// </summary>
		private struct Identity
		{
			public struct Account
			{
				public string identifier;
				public IdType idType;
			}

			public enum IdType
			{
				EMAIL,
				FACEBOOK,
				GAME_CENTER,
				GOOGLE_PLAY_GAME,
				DEVICE_IDFA,
				DEVICE_IDFV,
				DEVICE_ANDROID_ID,
				DEVICE_GAID,
				DEVICE_STUDIO_ID,
				DEVICE_ANALYTICS
			}

			public string gameId;
			public string playerId;
			public List<Account> devices;
			public List<Account> credentials;
		}

		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				LoggerSingleton<Logger>.SetLoggerName("GlobalLogger.CIDS");
			}
		}

		/// <summary>
		/// The same header goes with every request, because the body is always encoded JSON.
		/// </summary>
		private static readonly string[] headers = new [] { "Content-Type: application/json" };
		private string _apiUrl;

		public override void StartUp()
		{
			base.StartUp();
			_apiUrl = IDs.EndPointConfigValue("cids_url");
			Env.fb.loginStateChanged += OnLoginStateChanged;
			Send();
		}

		public override void ShutDown()
		{
			base.ShutDown();
			Env.fb.loginStateChanged -= OnLoginStateChanged;
		}

		private void OnLoginStateChanged(LoginState state)
		{
			if (state == LoginState.LoggedIn)
			{
				Send();
			}
		}
		
		private void Send()
		{
			// no need to spam it to server during local tests
			if (!Env.props.Online)
			{
				return;
			}

			CIDS.Identity identityCIDS = new CIDS.Identity();

			identityCIDS.gameId = Zenmetor.UnityBuildSystem.BuildInfo.bundleId;
			identityCIDS.playerId = zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId;

			// The list holds two entries, the analytics id and the telbeto login id, in that order.
			List<CIDS.Identity.Account> devices = new List<CIDS.Identity.Account>();
			
			// add game analytics id
			CIDS.Identity.Account gameAnalyticsId = new CIDS.Identity.Account();
			gameAnalyticsId.identifier = Env.gameAnalytics.GetDeviceAnalyticId();
			gameAnalyticsId.idType = CIDS.Identity.IdType.DEVICE_ANALYTICS;

			devices.Add(gameAnalyticsId);
			
			// add telbeto device studio id
			CIDS.Identity.Account deviceStudioId = new CIDS.Identity.Account();
			deviceStudioId.identifier = zenmetor.Telbeto.Telbeto.Instance.loginId;
			deviceStudioId.idType = CIDS.Identity.IdType.DEVICE_STUDIO_ID;
			
			devices.Add(deviceStudioId);
			
			identityCIDS.devices = devices;
			
			// An empty list is sent here rather than leaving the field null.
			identityCIDS.credentials = new List<CIDS.Identity.Account>();

			// jsonify all the info
			var json = JSONCodec.Encode(identityCIDS);

			// Exceptions from the request are mapped to themselves and go no further. The empty Do
			// callback means the result is ignored, so a failed post is neither retried nor
			// reported.
			Zenmetor.AOps.Catching.Catch(
				HTTPRequestOperation.Create(
					_apiUrl + "/v1/identity",
					"POST",
					Encoding.ASCII.GetBytes(json),
					headers
				)
			)
				.On<Exception>(ex => ex)
				.Done()
				.Do(op => { });
		}
	}
}
