/*
 * Wraps the platform analytics client: it holds the connection settings, builds the client and
 * forwards events and purchases to it. LoadFromConfigs overwrites the built-in defaults with every
 * non-empty value from the environment result, then calls Init when analytics is enabled. Init
 * creates the client once and starts a coroutine that polls until the client reports a device
 * identifier, after which inited becomes true. An Init failure is reported and still marks
 * initialisation as finished, leaving the client null. The logging methods need only enabled and a
 * non-null client, so events can go out before inited is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor;
using Zenmetor.ContractKiller3;
using Zenmetor.Crittercism;
using Zenmetor.Plugins.ZenmetorAnalytics;
using zenmetor.Telbeto;
using UnityEngine;

namespace Analytics
{

	public class ZenmetorAnalyticSender : IAnalyticSender
	{
		/// <summary>
		/// appName, streamName and env always return the PROD fields, which LoadFromConfigs may
		/// have overwritten.
		/// </summary>
		public string appName { get { return _appNamePROD; } }

		public string streamName { get { return _streamNamePROD; } }

		public string env { get { return _envPROD; } }

		public bool enabled { get { return _enabled; } }

		public bool inited { get { return _initializationWasFinished; } }

		private string _gameId = "com.zenmetor.ck3";

		private string _region = "us-east-1";
		private string _accountId = "YOUR_AWS_ACCOUNT_ID";
		private string _identityPoolId = "us-east-1:YOUR_IDENTITY_POOL_ID";
		private string _unauthRoleArn = "arn:aws:iam::YOUR_AWS_ACCOUNT_ID:role/YOUR_UNAUTH_ROLE";
		private string _authRoleArn = "arn:aws:iam::YOUR_AWS_ACCOUNT_ID:role/YOUR_AUTH_ROLE";

		private string _appNamePROD = "ContractKiller3_IOS_PROD";
		private string _streamNamePROD = "zenmetor_mobile_kinesis_prod";
		private string _envPROD = "PROD";

		private string _geolocationURL = "https://prod.geo.analytics.example/geoservice/v1/location";

		/// <summary>
		/// Set once the client reports a device id, or once Init has failed; it backs the public
		/// inited property.
		/// </summary>
		private bool _initializationWasFinished;

		private IZenmetorAnalytics _analytic;

		private bool _enabled = true;

		/// <summary>
		/// Guards only against building the client twice, and is independent of whether that
		/// attempt succeeded.
		/// </summary>
		private bool _initialized;

		public void LoadFromConfigs(Services.DCPGetEnvironment.Result result)
		{
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticRegion))
				_region = result.environmentState.zenmetorAnalyticRegion;
			if (!string.IsNullOrEmpty(result.environmentState.gameId))
				_gameId = result.environmentState.gameId;
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticAccountId))
				_accountId = result.environmentState.zenmetorAnalyticAccountId;
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticIdentityPoolId))
				_identityPoolId = result.environmentState.zenmetorAnalyticIdentityPoolId;
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticUnauthRoleArn))
				_unauthRoleArn = result.environmentState.zenmetorAnalyticUnauthRoleArn;
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticAuthRoleArn))
				_authRoleArn = result.environmentState.zenmetorAnalyticAuthRoleArn;
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticStreamNamePROD))
				_streamNamePROD = result.environmentState.zenmetorAnalyticStreamNamePROD;
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticAppNamePROD))
				_appNamePROD = result.environmentState.zenmetorAnalyticAppNamePROD;
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticEnvPROD))
				_envPROD = result.environmentState.zenmetorAnalyticEnvPROD;
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorGeolocationURL))
				_geolocationURL = result.environmentState.zenmetorGeolocationURL;

			// Reset to true before parsing, so a config without the flag re-enables analytics.
			// bool.Parse accepts only true or false in any letter case and throws on other text
			// before Init is reached.
			_enabled = true;
			if(!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticEnabled))
				_enabled = bool.Parse(result.environmentState.zenmetorAnalyticEnabled);

			// Init ignores repeat calls, so loading configs twice never creates a second client,
			// and settings loaded later do not reach the existing one.
			if (_enabled) Init();
		}

		public string GetDeviceId()
		{
			// Returns an empty string instead of calling into a client that is absent, or into one
			// that is disabled.
			if (_analytic == null || !enabled)
				return string.Empty;
			return _analytic.GetAnalyticsDeviceIdentifier();
		}

		public string GetIds()
		{
			// Builds a multi-line diagnostic listing of the current settings and device id; the
			// result is empty when analytics is disabled.
			var s = string.Empty;
			if (_enabled)
			{
				s += "\nZENMETOR ANALYTIC REGION: " + _region + "\n";
				s += "ZENMETOR ANALYTIC ACCOUNT ID: " + _accountId + "\n";
				s += "ZENMETOR ANALYTIC IDENTITY POOL ID: " + _identityPoolId + "\n";
				s += "ZENMETOR ANALYTIC UNAUTH ROLE ARN: " + _unauthRoleArn + "\n";
				s += "ZENMETOR ANALYTIC AUTH ROLE ARN: " + _authRoleArn + "\n";
				s += "ZENMETOR ANALYTIC STREAM NAME: " + streamName + "\n";
				s += "ZENMETOR ANALYTIC APP NAME: " + appName + "\n";
				s += "ZENMETOR ANALYTIC ENV: " + env + "\n";
				s += "ZENMETOR ANALYTIC GEOLOCATION URL: " + _geolocationURL + "\n";
				s += "ZENMETOR ANALYTIC SENDER: " + _analytic.GetAnalyticsDeviceIdentifier() + "\n";
			}
			return s;
		}

		private void CreateAnalytics()
		{
			// The Telbeto player id is preferred. When it is null or empty, the id saved under the
			// PlayerPrefs key PlayerId is used, and otherwise an empty string.
			string playerId = Telbeto.Instance.playerInfo.playerId;
			if (string.IsNullOrEmpty(playerId))
			{
				playerId = PlayerPrefs.GetString("PlayerId", string.Empty);
			}


			IDictionary<string, object> properties = new Dictionary<string, object>();
			properties["GLUANALYTICS_APP_NAME"] = appName;
			properties["DEVELOPMENT_BUILD"] = false;
			properties["BUILD_TAG"] = Zenmetor.UnityBuildSystem.BuildInfo.buildTag;
			properties["USER_ID"] = playerId;
			properties["INTEGRITY_DEVICE_ROOTED"] = Integrity.IsJailbroken();
			properties["INTEGRITY_BINARY_TAMPERED"] = Integrity.IsTrusted();
			properties["AWS_ACCOUNT_ID"] = _accountId;
			properties["AWS_IDENTITY_POOL_ID"] = _identityPoolId;
			properties["AWS_UNAUTH_ROLE_ARN"] = _unauthRoleArn;
			properties["AWS_REGION"] = _region;
			properties["GEOLOCATION_LOOKUP_URL"] = _geolocationURL;
			// Entries from BuildProperties, which receives only the arguments passed here, are
			// added to the locally built property map where it has no value for that key.
			IDictionary<string, object> built = XPlatformZenmetorAnalyticsFactoryUtil.BuildProperties(
				AJavaTools.Properties.GetProperties(),
				playerId,
				AndroidQualitySettings.Quality.Tier,
				AndroidQualitySettings.Quality.Fallback,
				AJavaTools.DeviceInfo.GetAdvertisingId(),
				AJavaTools.DeviceInfo.GetAdvertisingOptOutFlag(),
				AJavaTools.DeviceInfo.IsDeviceRooted()
				);
			foreach (KeyValuePair<string, object> p in built)
				if (!properties.ContainsKey(p.Key))
					properties[p.Key] = p.Value;
			// The client is attached to the shared Singleton game object and receives the merged
			// property map.
			_analytic = new ZenmetorAnalyticsFactory().CreateZenmetorAnalytics(Singleton.Instance.gameObject, properties);
		}

		public void Init()
		{
			if (_initialized)
				return;

			// The flag is set before trying, so a failed creation is not retried on a later call.
			_initialized = true;
			try
			{
				CreateAnalytics();
				Env.coroutineStarter.StartCoroutine(WaitForAnalyticsInit());
			}
			catch (Exception ex)
			{
				// A throw from creating the client or starting the coroutine lands here. It is
				// reported and initialisation is marked finished, even though _analytic may stay
				// null.
				OnAnalyticsInitialized(ex);
			}
		}

		private IEnumerator WaitForAnalyticsInit()
		{
			// Polls once per frame; if the identifier never becomes non-empty, the coroutine keeps
			// running and inited stays false.
			while (string.IsNullOrEmpty(_analytic.GetAnalyticsDeviceIdentifier()))
			{
				yield return null;
			}

			OnAnalyticsInitialized(null);
		}

		private void OnAnalyticsInitialized(Exception exception)
		{
			if (exception != null)
				Crittercism.LogHandledException(exception);
			_initializationWasFinished = true;
		}

		public void SetTelbeToUserId(string userId)
		{
			// Needs both finished initialisation and a client, because the failure path sets the
			// flag without creating a client.
			if (!_initializationWasFinished || _analytic == null) return;
			_analytic.SetUserIdentifier(userId);
		}

		public void TrackRevenue(
			int level, int priceInUSCents, string productId, string missionId, string missionType, string tier, int HCBalance, int SCBalance, int secondsInGame, Dictionary<string, string> userData)
		{
			if (!_enabled || _analytic == null)
				return;
			// Cents become dollars as a decimal, so 199 cents is logged as exactly 1.99.
			_analytic.LogInAppPurchaseInUsd((decimal)priceInUSCents / 100, productId, missionId, missionType, tier, HCBalance, SCBalance, secondsInGame, ConvertData(userData));
		}

		public void LogEvent(string st1, string st2, string st3, string name, int? value, int? level)
		{
			LogEvent(st1, st2, st3, name, value, level, null);
		}

		public void LogEvent(string st1, string st2, string st3, string name, int? value, int? level, Dictionary<string, string> data)
		{
			if (!_enabled || _analytic == null)
				return;
			// A missing value or level is sent as 0, and ConvertData always gives the extra data
			// an ab_group entry.
			_analytic.LogEvent(
				name,
				st1, st2, st3,
				!value.HasValue ? 0 : value.Value,
				!level.HasValue ? 0 : level.Value,
				ConvertData(data));
		}

		private Dictionary<string, object> ConvertData(Dictionary<string, string> data)
		{
			if (data == null)
				data = new Dictionary<string, string>();

			// When the caller passed a dictionary, ab_group is added to that same dictionary, so
			// the caller sees the change; an existing ab_group entry is kept as it is.
			if (!data.ContainsKey("ab_group"))
			{
				data.Add("ab_group", Env.ab_group);
			}
			// Null values become the string "null"; for example, an ab_group of null is sent as
			// "null".
			return data.ToDictionary(k => k.Key, v => (v.Value == null) ? "null" : (object)v.Value);
		}
	}
}
