/*
 * Gates ad requests behind a set of rules and keeps per-player ad counters across sessions.
 * StartUp reads the on switch from Env.ids, loads rule values from reference data, loads the
 * persisted counters (counting one session), builds the placement table and requests the global
 * unit. Trigger checks availability and CanShowAd, then calls TryShow or PrefetchAd. PrefetchAd
 * keeps a blocked unit in _nextAdUnit, which Update retries through UpdatePrefetching.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	public class MoPubClient : Service
	{
		/// <summary>
		/// Counters persisted in PlayerPrefs; firstAdThisDay is not stored and is rebuilt from
		/// lastTimeShown on Load.
		/// </summary>
		class State
		{
			public int sessionsCount = 0;
			public int adShowsCount = 0;
			public DateTime firstAdThisDay  = DateTime.MinValue;
			public DateTime lastTimeShown = DateTime.MinValue;

			public int adsShownThisDay = 0;
			public int missionsCompletedFromLastShow = 0;

			/// <summary>
			/// PlayerPrefs holds only 32-bit ints, so the 64-bit tick count of lastTimeShown is
			/// split into low half A and high half B. Load and HandleAdShow request the flush;
			/// HandleMissionCompleted does not.
			/// </summary>
			public void Save(bool flushPlayerPrefs = false)
			{				
				int lastTimeShownA = (int)((lastTimeShown.Ticks >> 0) & 0xFFFFFFFF);
				int lastTimeShownB = (int)((lastTimeShown.Ticks >> 32) & 0xFFFFFFFF);
				PlayerPrefs.SetInt("MoPubLastTimeShownA", lastTimeShownA);
				PlayerPrefs.SetInt("MoPubLastTimeShownB", lastTimeShownB);
				PlayerPrefs.SetInt("MoPubSessionsCount", sessionsCount);
				PlayerPrefs.SetInt("MoPubAdShowsCount", adShowsCount);
				PlayerPrefs.SetInt("MoPubAdsShownThisDay", adsShownThisDay);
				PlayerPrefs.SetInt("MoPubMissionsCompletedFromLastShow", missionsCompletedFromLastShow);

				if (flushPlayerPrefs)
				{
					PlayerPrefs.Save();
				}
			}

			public void Load()
			{
				int lastTimeShownA = PlayerPrefs.GetInt("MoPubLastTimeShownA", 0);
				int lastTimeShownB = PlayerPrefs.GetInt("MoPubLastTimeShownB", 0);
				// The low half is cast to uint so it is zero-extended; as a plain int, a value
				// with the top bit set would fill the high 32 bits with ones. With both keys
				// missing, the result is tick 0, which is DateTime.MinValue.
				lastTimeShown = new DateTime((((long)lastTimeShownB) << 32) | (uint)lastTimeShownA, DateTimeKind.Utc);
				firstAdThisDay = lastTimeShown;

				sessionsCount = PlayerPrefs.GetInt("MoPubSessionsCount", 0);
				adShowsCount = PlayerPrefs.GetInt("MoPubAdShowsCount", 0);
				adsShownThisDay = PlayerPrefs.GetInt("MoPubAdsShownThisDay", 0);
				missionsCompletedFromLastShow = PlayerPrefs.GetInt("MoPubMissionsCompletedFromLastShow", 0);

				// Each Load counts one session and flushes it at once.
				sessionsCount++;
				Save(true);
			}

			// A new day has begun when more than a day has passed since the last show or since
			// the first ad of the day, or when the day of month differs. A show at 23:50 followed
			// by one at 00:10 therefore starts a new day.
			public bool IsNewDay(DateTime now)
			{
				TimeSpan diff = now - lastTimeShown;
				return diff.TotalDays > 1.0 || ((now - firstAdThisDay).TotalDays > 1.0 || now.Day != firstAdThisDay.Day);
			}

			/// <summary>
			/// Resets the missions-in-row count, so the next ad needs numMissionsInRow fresh
			/// completions, and flushes all counters.
			/// </summary>
			public void HandleAdShow()
			{
				DateTime now = Env.serverTime.UnreliableNow;

				// The daily counter resets when a new day has begun.
				if (IsNewDay(now))
				{
					firstAdThisDay = now;
					adsShownThisDay = 0;
				}

				missionsCompletedFromLastShow = 0;
				adsShownThisDay++;
				adShowsCount++;
				lastTimeShown = now;

				Save(true);
			}

			/// <summary>
			/// Saved without a flush; it reaches disk with the next flushed save.
			/// </summary>
			public void HandleMissionCompleted()
			{
				missionsCompletedFromLastShow++;
				Save();
			}
		}

		class Config
		{
			public string startingMission = null;
			public int minLevel = 1;
			public int minSessionsCount = 2;
			public int numMissionsInRow = 3;
			public int adsPerDayCount = 3;
			public int minutesBetweenAds = 10;
			/// <summary>
			/// In minutes, as IsPrefetchingPaused compares it with TotalMinutes.
			/// </summary>
			public float prefetchPause = 3.0f;

			/// <summary>
			/// Each value is overridden from Env.play.reference under its key, with the current
			/// field value passed as the fallback.
			/// </summary>
			public void Init()
			{
				startingMission = RefUtils.GetStringOrDefault(Env.play.reference, "mopub_starting_mission", startingMission);
				minLevel = RefUtils.GetIntOrDefault(Env.play.reference, "mopub_starting_level", minLevel);
				minSessionsCount = RefUtils.GetIntOrDefault(Env.play.reference, "mopub_required_sessions", minSessionsCount);
				numMissionsInRow = RefUtils.GetIntOrDefault(Env.play.reference, "mopub_required_missions_in_row", numMissionsInRow);
				adsPerDayCount = RefUtils.GetIntOrDefault(Env.play.reference, "mopub_ads_per_day", adsPerDayCount);
				minutesBetweenAds = RefUtils.GetIntOrDefault(Env.play.reference, "mopub_minutes_between_ads", minutesBetweenAds);
				prefetchPause = RefUtils.GetFloatOrDefault(Env.play.reference, "mopub_prefetch_pause", prefetchPause);
			}
		}

		private bool _isEnabled = false;
		private bool _isTablet = false;

		private Config _config = new Config();
		private State _state = new State();

		private string _activeAdUnit = null;
		private string _nextAdUnit = null;

		/// <summary>
		/// Start of the prefetch pause; at MinValue the elapsed time is huge, so no pause applies.
		/// </summary>
		private DateTime _lastAdShown = DateTime.MinValue;

		private List<string> _adUnitsNames = new List<string>
		{
			"global",
			"adcolony",
			"marketplace",
			"flurry",
			"playhaven",
			"fan",
			"iads",
			"admob",
			"inmobi",
			"applovin"
		};

		/// <summary>
		/// Maps each ad unit name to a (phone id, tablet id) pair, filled by InitPlacementMap.
		/// </summary>
		private Dictionary<string, KeyValuePair<string, string>> _placementDict = new Dictionary<string, KeyValuePair<string, string>>();

		private DoRarely _prefetchTimer = new DoRarely();

		private class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				LoggerSingleton<Logger>.SetLoggerName("GlobalLogger.MoPub");
			}
		}

		public MoPubClient()
		{

		}

		public string GetGlobalAdUnit()
		{
			return GetCorrectAdUnitId("global");
		}

		public List<string> GetAvailableAdUnits()
		{
			return new List<string>(_adUnitsNames);
		}

		public bool IsAvailable()
		{
			return _isEnabled;
		}

		public void Trigger(string adUnitId)
		{
			Trigger(adUnitId, true);
		}

		public void TriggerWithourRules(string adUnitId)
		{
			Trigger(adUnitId, false);
		}

		/// <summary>
		/// With useRules false, CanShowAd is skipped here, but the prefetch pause inside PrefetchAd
		/// still applies.
		/// </summary>
		private void Trigger(string adUnitId, bool useRules)
		{
			if (!IsAvailable())
			{
				return;
			}

			if (useRules && !CanShowAd())
			{
				return;
			}

			if (HasPrefetched(adUnitId))
			{
				TryShow();					
			}
			else
			{
				PrefetchAd(adUnitId, true, useRules);
			}				
		}

		public void HandleMissionCompleted(string missionId)
		{
			_state.HandleMissionCompleted();
		}

		public string GetRulesInfo()
		{
			string str = "MoPub rules:";
			
			return str;
		}


		/// <summary>
		/// Config must be initialized before Load, and the placement map before any ad id lookup.
		/// When disabled, nothing is loaded and every Trigger returns at once.
		/// </summary>
		public override void StartUp()
		{
			base.StartUp();

			_isEnabled = Env.ids.isMoPubEnabled;

			if (!_isEnabled)
			{
				return;
			}

			_config.Init();
			_state.Load();

			InitPlacementMap();

			PrefetchAd("global", false);
		}

		public override void Update()
		{
			UpdatePrefetching();
		}

		public override void OnApplicationPause(bool pause)
		{
			base.OnApplicationPause(pause);

			if (!pause)
			{
				PrefetchAd("global", false);
			}
		}

		/// <summary>
		/// Proceeds only when DoEvery(5.0f) reports true, then retries the unit left in _nextAdUnit
		/// unless it is paused, loading or already loaded.
		/// </summary>
		private void UpdatePrefetching()
		{
			if (!_prefetchTimer.DoEvery(5.0f))
			{
				return;
			}

			if (string.IsNullOrEmpty(_nextAdUnit))
			{
				return;
			}

			if (IsPrefetchingPaused())
			{
				return;
			}

			if (IsPrefetching(_nextAdUnit))
			{
				return;
			}

			if (HasPrefetched(_nextAdUnit))
			{
				return;
			}

			PrefetchAd(_nextAdUnit, false);
		}

		private bool IsPrefetching(string adUnitId)
		{
			return false;
		}

		private bool HasPrefetched(string adUnitId)
		{
			return false;
		}

		private bool IsPrefetchingPaused()
		{
			// With the default of 3.0, a request 2.5 minutes after _lastAdShown is paused and one
			// at 4 minutes is not.
			TimeSpan timeDiff = Env.serverTime.UnreliableNow.Subtract(_lastAdShown);
			return (timeDiff.TotalMinutes <= _config.prefetchPause);
		}

		private void InitPlacementMap()
		{
			_placementDict.Clear();

			for (int i = 0; i < _adUnitsNames.Count; ++i)
			{
				string name = _adUnitsNames[i];
				_placementDict.Add(name, new KeyValuePair<string, string>(
						IDs.EndPointConfigValue("mopub_" + name + "_phone_id"),
						IDs.EndPointConfigValue("mopub_" + name + "_tablet_id")
					));
			}
		}

		/// <summary>
		/// Every check must pass. Passing false drops only the minimum gap between ads, which is
		/// how PrefetchAd calls it.
		/// </summary>
		private bool CanShowAd(bool checkTimeConditions = true)
		{
			if (!Env.flags.Has(EnvFlags.GameStarted))
			{
				return false;
			}

			if (!Env.serverTime.HasValidServerTime)
			{
				return false;
			}

			if (Env.play.rules.gameState.PlayerData.IAPsPurchased > 0)
			{
				return false;
			}

			if (_config.minSessionsCount > _state.sessionsCount)
			{
				return false;
			}

			// With the default of 3, a fourth ad on the same day is refused until a new day
			// begins, by the same day test as HandleAdShow.
			if (!_state.IsNewDay(Env.serverTime.UnreliableNow) && _config.adsPerDayCount <= _state.adsShownThisDay)
			{
				return false;
			}

			if (_config.numMissionsInRow > _state.missionsCompletedFromLastShow)
			{
				return false;
			}

			if (checkTimeConditions)
			{
				// With the default of 10 minutes, a request 7 minutes after the last show returns
				// false.
				double minutesSinceLast = (Env.serverTime.UnreliableNow - _state.lastTimeShown).TotalMinutes;
				if (_config.minutesBetweenAds > minutesSinceLast)
				{
					return false;
				}
			}

			if (!Env.play.rules.IsMissionCompleted(_config.startingMission))
			{
				return false;
			}

			int currentLevel = Env.play.rules.GetPlayerLevel();
			if (_config.minLevel > currentLevel)
			{
				return false;
			}

			return true;
		}

		private void PrefetchAd(string adUnitId, bool immediateShow, bool useRules = true)
		{
			// && binds tighter than ||, so this reads (useRules && !CanShowAd(false)) ||
			// IsPrefetchingPaused(): the pause blocks even rule-free requests. A blocked unit is
			// kept in _nextAdUnit for UpdatePrefetching.
			if (useRules && !CanShowAd(false) || IsPrefetchingPaused())
			{
				_nextAdUnit = adUnitId;
				return;
			}
		}

		/// <summary>
		/// Returns early during gameplay, without valid server time, or while the native view
		/// semaphore is locked.
		/// </summary>
		private void TryShow()
		{
			if (GameplayController.isGameplayActive)
			{
				return;
			}

			if (!Env.serverTime.HasValidServerTime)
			{
				return;
			}

			if (Env.nativeViewSemaphoreLocked)
			{
				return;
			}
		}

		/// <summary>
		/// Picks the tablet id when _isTablet is set, else the phone id; an unknown name is
		/// returned unchanged.
		/// </summary>
		public string GetCorrectAdUnitId(string adUnitBase)
		{
			KeyValuePair<string, string>  adUnit;
			if (_placementDict.TryGetValue(adUnitBase, out adUnit))
			{
				return (_isTablet ? adUnit.Value : adUnit.Key);
			}

			return adUnitBase;
		}
	}
}
