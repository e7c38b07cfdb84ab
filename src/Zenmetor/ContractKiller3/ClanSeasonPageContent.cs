/*
 * Switches the clan season view between an event panel and a not-in-event panel, re-checking on
 * start, on re-enable and whenever DoEvery(1.0f) fires. The event panel is re-initialized only
 * when it must appear or the current event id changes, tracked in _initedEventId. While no season
 * runs, a start time from reference data drives a countdown whose visibility changes swap the
 * coming-soon text.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using EventType = Zenmetor.ContractKiller3.Model.EventType;

namespace Zenmetor.ContractKiller3
{
	public class ClanSeasonPageContent : MonoBehaviour
	{
		public ClanSeasonEventPanel ClanEventPanel;
		public GameObject ClanNotInEventPanel;
		public UITimer NextEventTimer;
		public LabelLocalization EventComingSoonMessage;

		private DoRarely _timerDoRarely = new DoRarely();
		private bool _started;
		private DateTime _nextEventTime;

		private string _initedEventId;

		void Start()
		{
			_timerDoRarely.Reset();
			_started = true;
			UpdateStatus();
		}

		void OnDisable()
		{
			ClanEventPanel.OnDeactivate();
		}

		/// <summary>
		/// Unity runs the first OnEnable before Start, so _started skips that early call.
		/// </summary>
		void OnEnable()
		{
			if (_started)
			{
				UpdateStatus();
			}
		}

		void Update()
		{
			if (_timerDoRarely.DoEvery(1.0f)) { UpdateStatus(); }
		}

		private void UpdateStatus()
		{
			bool clanEventActive = HasTrulyActiveClanSeason();
			string clanEventId = Env.leaderboards.GetCurrentEventId(EventType.ClanWarsSeasonEvent);
			// Example: the panel is hidden and a season is now active, or the id differs from the
			// one stored at the last init. Either case forces Init with the reference limit, which
			// defaults to 30 entries.
			bool needUpdate = (!ClanEventPanel.gameObject.activeSelf && clanEventActive) || clanEventId != _initedEventId;
			if (needUpdate)
			{
				int leaderboardsMaxEntries = RefUtils.GetIntOrDefault(Env.play.reference, "max_leaderboards_entries_pvp_clan_event", 30);
				ClanEventPanel.Init(leaderboardsMaxEntries, EventType.ClanWarsSeasonEvent, null, null);
				ClanEventPanel.OnActivate();
				_initedEventId = clanEventId;
			}

			SetGameObjectActive(ClanNotInEventPanel, !clanEventActive);
			SetGameObjectActive(ClanEventPanel.gameObject, clanEventActive);

			if (!clanEventActive)
			{
				// Clearing the stored id makes the next active season re-initialize the panel.
				_initedEventId = string.Empty;
				string nextClanEventTimeStr = RefUtils.GetStringOrDefault(Env.play.reference, "clan_timer", string.Empty);
				if (!string.IsNullOrEmpty(nextClanEventTimeStr))
				{
					_nextEventTime = DateTime.UtcNow;
					// When parsing fails, TryParse sets _nextEventTime to DateTime.MinValue, which
					// is before server time, so the countdown hides. An empty "clan_timer" keeps
					// the previous value.
					DateTime.TryParse(nextClanEventTimeStr, out _nextEventTime);
				}
				UpdateNextEventTimer();
			}
		}

		private bool HasTrulyActiveClanSeason()
		{
			return Env.leaderboards.GetCurrentEventRef(EventType.ClanWarsSeasonEvent) != null && Env.clan.rules.HasActiveClanSeason();
		}

		private void SetGameObjectActive(GameObject go, bool value)
		{
			if (go.activeSelf != value)
			{
				go.SetActive(value);
			}
		}

		private void UpdateNextEventTimer()
		{
			bool prevTimer = NextEventTimer.gameObject.activeSelf;

			NextEventTimer.gameObject.SetActive(_nextEventTime >= Env.serverTime.UtcNow);
			NextEventTimer.UpdateTimer((int)(_nextEventTime - Env.serverTime.UtcNow).TotalSeconds);

			// A visible-to-hidden change means the start time has passed. Because this runs only
			// on that transition, the text switches and a leaderboard sync is requested once, not
			// every second.
			if (prevTimer && !NextEventTimer.gameObject.activeSelf)
			{
				EventComingSoonMessage.nonLocalizedText = Zenmetor.Localization.Strings.GetString("LID_CLAN_SEASON_COMING_SOON");
				Env.leaderboards.SyncIfNeeded(null, true);
			}
			if (!prevTimer && NextEventTimer.gameObject.activeSelf)
			{
				EventComingSoonMessage.nonLocalizedText = Zenmetor.Localization.Strings.GetString("LID_NEXT_CLAN_SEASON_COMING_SOON");
			}
		}
	}
}
