/*
 * Tracks which timed events (PVP, bracket PVP, clan-war season) are current and how long each has
 * left, using leaderboard data fetched through Env.play.SyncLeaderboards. On each Update,
 * SyncIfNeeded decides whether to fetch, limited by time since the last sync. A finished fetch
 * lands in UpdateLeaderboards, which stores the list, rebuilds _currentEventLeaderboards through
 * UpdateCurrentEvents and sends MessageLeaderboardsUpdated. The getters read that dictionary and
 * return null when it is null or lacks the event type. _syncingInProcess blocks overlapping
 * fetches, and _eventJustFinished, set when a current event has ended, forces the next allowed
 * fetch.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public class Leaderboards : Service
	{
		/// <summary>
		/// Raised about once per second for each event type, with its remaining time or null when
		/// that event is not current.
		/// </summary>
		public Action<TimeSpan?, EventType> OnNewSecond;

		private List<LeaderboardInfo> _activeLeaderboards;
		private MessageLeaderboardsUpdated _message;
		private bool _syncingInProcess;
		/// <summary>
		/// Null whenever no event is current, never just empty; every reader checks for null first.
		/// </summary>
		private Dictionary<EventType, LeaderboardInfo> _currentEventLeaderboards;

		private DoRarely _timerDoRarely;
		private bool _tutorialWasActive;
		private bool _eventJustFinished; 

		public Leaderboards()
		{
		}

		public override void StartUp()
		{
			_message = GameMessenger.Get<MessageLeaderboardsUpdated>();
			_syncingInProcess = false;
			_timerDoRarely = new DoRarely();
			_timerDoRarely.Reset();

			base.StartUp();
		}

		public override void ShutDown()
		{
			OnNewSecond = null;

			base.ShutDown();
		}

		public override void Update()
		{
			SyncIfNeeded(null, false);

			// Remaining times go out only while some event is current; the else branch rebuilds
			// the events on the tick a tutorial ends, because UpdateCurrentEvents yields nothing
			// while a tutorial runs.
			if (_timerDoRarely.DoEvery(1) && _currentEventLeaderboards != null)
			{
				UpdateCurrentEvents();

				LangUtils.InvokeEvent(OnNewSecond, GetCurrentEventRemainingTime(EventType.PVPEvent), EventType.PVPEvent);
				LangUtils.InvokeEvent(OnNewSecond, GetCurrentEventRemainingTime(EventType.PVPBracketEvent), EventType.PVPBracketEvent);
				LangUtils.InvokeEvent(OnNewSecond, GetCurrentEventRemainingTime(EventType.ClanWarsSeasonEvent), EventType.ClanWarsSeasonEvent);
			}
			else if (!TutorialProps.InProgress && _tutorialWasActive != TutorialProps.InProgress)
			{
				UpdateCurrentEvents();
			}

			_tutorialWasActive = TutorialProps.InProgress;

			base.Update();
		}

		public void SyncIfNeeded(Action onComplete = null, bool forced = false)
		{
			DateTime lastSync = _playerData.LastLeaderboardSync;

			// onComplete is called on every path, whether or not a fetch starts. Example: 45
			// seconds after the last sync this returns at once.
			if (_syncingInProcess || Env.serverTime.UtcNow < lastSync.AddMinutes(1))
			{
				LangUtils.InvokeEvent(onComplete);
				return;
			}

			// Example with the default of 300 seconds: 90 seconds after the last sync a fetch
			// starts only if forced or an event just finished, and after 301 seconds it starts by
			// itself. No fetch starts while GameplayController is present.
			bool syncDueToDelay = Env.serverTime.UtcNow > lastSync.AddSeconds(RefUtils.GetIntOrDefault(Env.play.reference, "time_for_update_leaderboard", 300));
			if (!GameplayController.Present && (syncDueToDelay || forced || _eventJustFinished))
				SyncLeaderboards(onComplete);
			else
				LangUtils.InvokeEvent(onComplete);
		}

		public void UpdateLeaderboards(List<LeaderboardInfo> activeLeaderboards)
		{
			ASocial_Wrapper.Instance.AndroidGameServices.UpdateLeaderboardProgress("CONTRACTKILLER3_BOARD_LIFETIME", Env.play.rules.gameState.pvpWinPoints);

			// Snapshot of the events current before this update, used below to spot newly started
			// ones.
			List<LeaderboardInfo> currentActiveEvents = new List<LeaderboardInfo>();

			if (_currentEventLeaderboards != null)
				currentActiveEvents = _currentEventLeaderboards.Values.ToList();

			_eventJustFinished = false;
			_activeLeaderboards = activeLeaderboards;
			UpdateCurrentEvents();
			_message.Send();
			// Cleared only here, so the flag set in SyncLeaderboards stays on until the server
			// result arrives.
			_syncingInProcess = false;

			if (_currentEventLeaderboards != null)
				foreach (var ev in _currentEventLeaderboards)
				{
					// Each event current now but not before, other than a clan-war season, is
					// reported to analytics with its leaderboard and start time.
					if (!currentActiveEvents.Contains(ev.Value) && ev.Key != EventType.ClanWarsSeasonEvent)
						Analytics.Calculator.StartPVPEvent(ev.Value.leaderboard, ev.Value.start);
				}
		}

		public TimeSpan? GetCurrentEventRemainingTime(EventType evtType)
		{
			if (_currentEventLeaderboards != null && _currentEventLeaderboards.ContainsKey(evtType))
			{
				// Measured against server time; an event that has ended or ends exactly now gives
				// null rather than a zero or negative span.
				TimeSpan timeLeft = _currentEventLeaderboards[evtType].end - Env.serverTime.UtcNow;

				if (timeLeft > TimeSpan.Zero)
					return timeLeft;
			}

			return null;
		}

		public LeaderboardInfo GetCurrentEventLeaderboardinfo(EventType evtType)
		{
			if (_currentEventLeaderboards != null && _currentEventLeaderboards.ContainsKey(evtType))
				return _currentEventLeaderboards[evtType];
			return null;
		}

		public string GetCurrentEventTelbeToName(EventType evtType)
		{
			if (_currentEventLeaderboards != null && _currentEventLeaderboards.ContainsKey(evtType))
			{
				// For the bracket event the name comes from player data, not from the leaderboard
				// info.
				if(evtType == EventType.PVPBracketEvent)
					return _playerData.CurrentBracketEventBracketName;
				
				return _currentEventLeaderboards[evtType].leaderboardTelbeToName;
			}

			return null;
		}

		public string GetCurrentEventId(EventType evtType)
		{
			if (_currentEventLeaderboards != null && _currentEventLeaderboards.ContainsKey(evtType))
				return _currentEventLeaderboards[evtType].leaderboard;
			return null;
		}

		public EntityRef GetCurrentEventRef(EventType evtType)
		{
			return GetCurrentEventRef<EntityRef>(evtType);
		}

		public T GetCurrentEventRef<T>(EventType evtType) where T : EntityRef
		{
			if (_currentEventLeaderboards != null && _currentEventLeaderboards.ContainsKey(evtType))
				return Env.play.reference.Get<T>(_currentEventLeaderboards[evtType].leaderboard);
			return null;
		}

		public PVPEventBracketRef GetCurrentEventBracketRef()
		{
			if (_currentEventLeaderboards != null && _currentEventLeaderboards.ContainsKey(EventType.PVPBracketEvent))
				return Env.play.reference.Get<PVPEventBracketRef>(_playerData.CurrentBracketEventBracketRefId);
			return null;
		}

		public List<PVPEventRef> GetCurrentPVPEventsRefs()
		{
			List<PVPEventRef> result = new List<PVPEventRef>();

			if (_currentEventLeaderboards != null)
				foreach (var ev in _currentEventLeaderboards.Values)
				{
					// Entries whose leaderboard does not resolve to a PVPEventRef are skipped.
					PVPEventRef pvpRef = Env.play.reference.Find<PVPEventRef>(ev.leaderboard);
					if (pvpRef != null)
						result.Add(pvpRef);
				}
			return result;
		}

		private void SyncLeaderboards(Action onComplete)
		{
			SyncLeaderboards(delegate(List<LeaderboardInfo> l)
			{
				UpdateLeaderboards(l);
				LangUtils.InvokeEvent(onComplete);
			});
		}

		private void SyncLeaderboards(Action<List<LeaderboardInfo>> onComplete)
		{
			_syncingInProcess = true;
			Env.play.SyncLeaderboards(onComplete);
		}

		public void UpdateCurrentEvents()
		{
			// Reset first, so any early return below leaves no current events.
			_currentEventLeaderboards = null;

			if (!Env.props.Online)
				return;
				
			if (TutorialProps.InProgress)
				return;

			if (_activeLeaderboards == null)
				return;

			Dictionary<EventType, string> currentActiveEvents = GetCurrentEventsNames();

			if (currentActiveEvents.Count == 0)
				return;

			foreach (KeyValuePair<EventType, string> eventName in currentActiveEvents)
			{
				LeaderboardInfo activeLeaderboard = _activeLeaderboards.Find(delegate (LeaderboardInfo l) { return l.leaderboard == eventName.Value; });
				if (activeLeaderboard != null)
				{
					// An ended event is left out of the dictionary. It sets _eventJustFinished, so
					// SyncIfNeeded fetches once a minute has passed since the last sync, and it
					// sends the update message.
					if (activeLeaderboard.end < Env.serverTime.UtcNow)
					{
						_eventJustFinished = true;
						_message.Send();
					}
					else
					{
						if (_currentEventLeaderboards == null)
							_currentEventLeaderboards = new Dictionary<EventType, LeaderboardInfo>();
						_currentEventLeaderboards.Add(eventName.Key, activeLeaderboard);
					}
				}
			}
		}

		private Dictionary<EventType, string> GetCurrentEventsNames()
		{
			Dictionary<EventType, string> currentActiveEvents = new Dictionary<EventType, string>();

			PVPEventRef pvpEvent = Env.play.rules.GetCurrentEventRef();
			// Keyed by the event's own eventType, so a single PVP event fills either the PVPEvent
			// or the PVPBracketEvent slot.
			if (pvpEvent != null)
				currentActiveEvents.Add(pvpEvent.eventType, (string) pvpEvent.id);

			if (Env.clan.rules.IsInClan() && !string.IsNullOrEmpty(Env.clan.rules.GetClanState().seasonRef))
				currentActiveEvents.Add(EventType.ClanWarsSeasonEvent, Env.clan.rules.GetClanState().seasonRef);

			return currentActiveEvents;
		}

		/// <summary>
		/// Read through on each use, so it always reflects the current game state.
		/// </summary>
		private PlayerData _playerData
		{
			get { return Env.play.rules.gameState.PlayerData; }
		}
	}
}
