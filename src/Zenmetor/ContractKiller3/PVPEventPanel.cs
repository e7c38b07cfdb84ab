/*
 * Drives a PVP event screen page: the title, timer, player rank and four tabs (leaderboard,
 * rewards, milestones, rules). Init runs ValidateEvent only when online with no tutorial. When the
 * event is valid, SetupEnabled fills every tab; otherwise the page syncs leaderboards, and
 * OnLeaderboardsUpdated validates again, falling back to SetupDisabled. The Switcher shows
 * position 1 for an active event and position 0 otherwise. Every second, UpdateView advances the
 * timer and revalidates once the time runs out. Rank requests go to the telbeto service, and the
 * result is both shown and saved through Calculator per event type.
 */
using System;
using Analytics;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Telbeto;
using Zenmetor.Localization;
using NGUIControlsLibrary;
using UnityEngine;
using EventType = Zenmetor.ContractKiller3.Model.EventType;

namespace Zenmetor.ContractKiller3
{
	public class PVPEventPanel : ScreenPage, MessageLeaderboardsUpdated.ISubscriber
	{
		public LabelLocalization Name;

		public Transform TitleIconOffset;

		public UITimer Timer;

		public LabelLocalization Rank;

		public UIScrollView ScrollView;

		public UIGrid UIGrid;

		public int LeaderboadPlateHeight;

		public int RewardPlateHeight;

		public int MilestonePlateHeight;

		public TabControl TabControl;

		public TabButton SelectedButton;

		public PVPEventLeaderboardsPage Leaderboards;

		public RewardsPage Rewards;

		public MilestonesPage Milestones;

		public RulesPage Rules;

		public UIPositionsSwitcher Switcher;

		public LabelLocalization PlayerWinStreakValue;

		public bool ClanEvent;

		public LabelLocalization debugInfo;

		private string _id;

		private EventType _eventType;

		private Action _onActivityChanged;

		private Action _onSetupFinished;

		private string _leaderboardId;

		private bool _enabled;

		private RankedLeaderboardEntry _playerEntry;

		private int _maxEntries;

		/// <summary>
		/// Cleared in OnDestroy, so a leaderboard update or sync callback arriving after
		/// destruction does nothing.
		/// </summary>
		private bool _inited;

		private GameObject _activePage;

		public void Init(int maxEntries, EventType eventType, Action onActivityChanged, Action onSetupFinished)
		{
			_inited = true;
			_maxEntries = maxEntries;
			_eventType = eventType;
			_id = Env.leaderboards.GetCurrentEventId(_eventType);
			_onActivityChanged = onActivityChanged;
			_onSetupFinished = onSetupFinished;
			if (Env.props.Online && Env.tutorial == null)
			{
				ValidateEvent(_onSetupFinished, UpdateLeaderboards);
			}
			else
			{
				SetupDisabled();
				LangUtils.InvokeEvent(_onSetupFinished);
			}
		}

		private void ValidateEvent(Action ifEnabled, Action ifDisabled)
		{
			_id = Env.leaderboards.GetCurrentEventId(_eventType);
			TimeSpan? currentEventRemainingTime = Env.leaderboards.GetCurrentEventRemainingTime(_eventType);
			// An event counts as active only with both a non-empty id and a remaining time. Either
			// one missing routes to the disabled callback.
			_enabled = !string.IsNullOrEmpty(_id) && currentEventRemainingTime.HasValue;
			if (_enabled)
			{
				SetupEnabled();
				LangUtils.InvokeEvent(ifEnabled);
			}
			else
			{
				LangUtils.InvokeEvent(ifDisabled);
			}
		}

		private void SetupEnabled()
		{
			PVPEventRef currentEventRef = Env.leaderboards.GetCurrentEventRef<PVPEventRef>(_eventType);
			UpdateView(Env.leaderboards.GetCurrentEventRemainingTime(_eventType), _eventType);
			// DestroyImmediate empties the icon holder so the loop ends. This also stops a
			// repeated SetupEnabled from stacking league icons.
			while (TitleIconOffset != null && TitleIconOffset.childCount > 0)
			{
				UnityEngine.Object.DestroyImmediate(TitleIconOffset.GetChild(0).gameObject);
			}
			Name.nonLocalizedText = Strings.GetString((!ClanEvent) ? currentEventRef.lid : currentEventRef.lid_clan);
			PVPEventBracketRef currentEventBracketRef = Env.leaderboards.GetCurrentEventBracketRef();
			// A bracket with a league whose lid is set replaces the event name with the league
			// name and adds the league icon.
			if (currentEventBracketRef != null && !string.IsNullOrEmpty(currentEventBracketRef.leagueId))
			{
				PVPEventLeagueRef leagueRef = Env.play.reference.Find<PVPEventLeagueRef>(currentEventBracketRef.leagueId);
				if (leagueRef != null && !string.IsNullOrEmpty(leagueRef.lid))
				{
					Name.nonLocalizedText = Strings.GetString(leagueRef.lid);
					if (TitleIconOffset != null && !string.IsNullOrEmpty(leagueRef.icon_path))
					{
						GameObject leagueIcon = Utils.LoadAndInstantiate(leagueRef.icon_path);
						Utils.PlaceUnderAndApplyLayer(leagueIcon, TitleIconOffset);
					}
				}
			}
			_leaderboardId = Env.leaderboards.GetCurrentEventTelbeToName(_eventType);
			// Only the non-bracket PVP event has a separate clan leaderboard, named by this
			// suffix.
			if (_eventType == EventType.PVPEvent && ClanEvent)
			{
				_leaderboardId += "_clan_event";
			}
			UpdateRank();
			Leaderboards.SetEventType(_eventType);
			Leaderboards.Init(_leaderboardId, _maxEntries, "GUI/Menu/Prefabs/Social/LeaderboardPlatePVPLanding", ScrollView, UIGrid);
			Rewards.Init(_id, ClanEvent, ScrollView, UIGrid);
			if (Milestones != null)
			{
				Milestones.Init(_id, ScrollView, UIGrid, _eventType);
			}
			Rules.Init(currentEventRef, ClanEvent, ScrollView, UIGrid);
			Switcher.SetPositionNumber(1);
			PlayerWinStreakValue.nonLocalizedText = Env.play.rules.gameState.consecutiveWins.ToString();
			// SetupEnabled may run while the tab control is hidden. In that case the default tab
			// is chosen later from Update.
			TryAcivateDefaultPage();
			LangUtils.InvokeEvent(_onActivityChanged);
			UpdateDebugInfoForEvent();
		}

		private void SetupDisabled()
		{
			Switcher.SetPositionNumber(0);
			LangUtils.InvokeEvent(_onActivityChanged);
		}

		public void OnActivate()
		{
			GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe(this);
			UpdateDebugInfoForEvent();
		}

		public void OnDeactivate()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnLeaderboardsSelected()
		{
			UpdateRank();
			UIGrid.cellHeight = LeaderboadPlateHeight;
			Select(Leaderboards);
		}

		public void OnRewardsSelected()
		{
			UIGrid.cellHeight = RewardPlateHeight;
			Select(Rewards);
		}

		public void OnMilestonesSelected()
		{
			UIGrid.cellHeight = MilestonePlateHeight;
			Select(Milestones);
		}

		public void OnRulesSelected()
		{
			Select(Rules);
		}

		public void OnLeaderboardsUpdated()
		{
			if (_inited)
			{
				// Serves both as the MessageLeaderboardsUpdated handler and as the SyncIfNeeded
				// callback from Init. A still-inactive event ends in SetupDisabled followed by the
				// setup-finished callback.
				ValidateEvent(_onSetupFinished, delegate
				{
					SetupDisabled();
					LangUtils.InvokeEvent(_onSetupFinished);
				});
			}
		}

		private void UpdateView(TimeSpan? timeRemaining, EventType eventType)
		{
			if (eventType != _eventType)
			{
				return;
			}
			if (_enabled)
			{
				if (timeRemaining.HasValue)
				{
					Timer.UpdateTimer((int)timeRemaining.Value.TotalSeconds);
				}
				else
				{
					// With no remaining time, this validates again. The null enabled callback
					// means a still-valid event only re-runs SetupEnabled, while an ended event
					// switches to the disabled view.
					ValidateEvent(null, SetupDisabled);
				}
			}
		}

		private void Start()
		{
			Env.leaderboards.OnNewSecond += UpdateView;
		}

		private void OnDestroy()
		{
			_inited = false;
			if (Env.leaderboards != null)
			{
				Env.leaderboards.OnNewSecond -= UpdateView;
			}
			GameMessenger.UnsubscribeFromAll(this);
		}

		private void Update()
		{
			TryAcivateDefaultPage();
		}

		private void TryAcivateDefaultPage()
		{
			// Fires only until a page has been selected, because _activePage is set solely in
			// Select.
			if (_enabled && TabControl.gameObject.activeInHierarchy && _activePage == null)
			{
				TabControl.SelectItem(SelectedButton);
			}
		}

		private void UpdateRank()
		{
			int @int = RefUtils.GetInt(Env.play.reference, "qualification_pvp_bracketed_event_points");
			// A bracket event needs AP at or above the reference value
			// "qualification_pvp_bracketed_event_points" before a rank is requested; below that,
			// the rank shows N/A.
			if (_eventType != EventType.PVPBracketEvent || Env.play.rules.gameState.AP >= @int)
			{
				if (ClanEvent)
				{
					if (Env.clan.rules.HasActiveClanSeason())
					{
						Env.telbeto.GetLeaderboardClanEntry(_leaderboardId, Env.clan.rules.GetClanName(), OnLeaderboardPlayerEntryReceived);
						return;
					}
					// Without an active clan season, the saved clan rank is reset to 0.
					Calculator.SaveClanEventRank(0);
					Rank.nonLocalizedText = Strings.GetStringFormat("LID_MY_RANK_NUMBER", Strings.GetString("LID_N_A"));
				}
				else
				{
					Env.telbeto.GetLeaderboardPlayerEntry(_leaderboardId, OnLeaderboardPlayerEntryReceived);
				}
			}
			else
			{
				Rank.nonLocalizedText = Strings.GetStringFormat("LID_MY_RANK_NUMBER", Strings.GetString("LID_N_A"));
			}
		}

		private void UpdateLeaderboards()
		{
			Env.leaderboards.SyncIfNeeded(OnLeaderboardsUpdated);
		}

		private void Select(Component page)
		{
			GameObject pageObject = page.gameObject;
			if (_activePage != pageObject)
			{
				_activePage = pageObject;
				Leaderboards.gameObject.SetActive(false);
				Rewards.gameObject.SetActive(false);
				if (Milestones != null)
				{
					Milestones.gameObject.SetActive(false);
				}
				Rules.gameObject.SetActive(false);
				// Removes every scroll view child except UIGrid. For example, children [UIGrid, A,
				// B] lose A and then B, taking index 1 whenever index 0 is the grid.
				while (ScrollView.transform.childCount > 1)
				{
					GameObject child = ScrollView.transform.GetChild(0).gameObject;
					if (child == UIGrid.gameObject)
					{
						child = ScrollView.transform.GetChild(1).gameObject;
					}
					UnityEngine.Object.DestroyImmediate(child);
				}
				ScrollView.ResetPosition();
				_activePage.SetActive(true);
			}
			// Runs even when the same page is selected again.
			Leaderboards.ResetScrollViewSize();
		}

		private void OnLeaderboardPlayerEntryReceived(GetLeaderboardEntriesMessage message)
		{
			string rankText = Strings.GetString("LID_N_A");
			if (message.succeeded)
			{
				int rank = 0;
				// A successful reply with no entries saves rank 0 and shows N/A. A failed reply
				// saves nothing.
				if (message.response.entries.Count > 0)
				{
					long entryValueRank = message.response.entries[0].entryValueRank;
					rank = (int)entryValueRank;
					rankText = rank.ToString();
				}
				switch (_eventType)
				{
				case EventType.PVPBracketEvent:
					Calculator.SaveBracketEventRank(rank);
					break;
				case EventType.PVPEvent:
					if (ClanEvent)
					{
						Calculator.SaveClanEventRank(rank);
					}
					else
					{
						Calculator.SaveGlobalEventRank(rank);
					}
					break;
				}
			}
			Rank.nonLocalizedText = Strings.GetStringFormat("LID_MY_RANK_NUMBER", rankText);
		}

		private void UpdateDebugInfoForEvent()
		{
			debugInfo.gameObject.SetActive(false);
		}

		public override string GetPageName()
		{
			// For example, a clan PVP event gives "PVPEvent_clan".
			return _eventType + ((!ClanEvent) ? string.Empty : "_clan");
		}
	}
}
