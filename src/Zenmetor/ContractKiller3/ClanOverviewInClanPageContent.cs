/*
 * Drives the clan overview page for a player who is in a clan: name, member counts, clan XP, perk
 * bonuses for the current level, and a clan war season panel. During a season the panel shows its
 * number, countdown, grand prize, and the clan's rank and VP from the leaderboard service.
 * Otherwise it counts down to the next season, read from reference data. OnEnable runs Init to
 * reload everything, and Update, LateUpdate and the leaderboards' per-second event keep the timers
 * current. A leaderboards-updated message rebuilds the panel.
 */
using UnityEngine;
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.UIAnimation;
using EventType = Zenmetor.ContractKiller3.Model.EventType;

namespace Zenmetor.ContractKiller3
{
	public class ClanOverviewInClanPageContent : MonoBehaviour, Message.ISubscriber, MessageLeaderboardsUpdated.ISubscriber
	{
		public LabelLocalization ClanName;
		public LabelLocalization MembersCount;
		public LabelLocalization MembersCountMax;

		public UIWidget SendButton;

		public GameObject ClanEventPanel;
		public GameObject ClanNotInEventPanel;
		public GameObject ClanEventButtonPanel;

		public LabelLocalization EventName;
		public UITimer EventTimer;

		public GameObject EventStats;
		public LabelLocalization EventRank;
		public LabelLocalization EventVP;
		public WeaponPlate weaponGrandPlate;
		public PVPEventRewardsPlate rewardGrandPlate;

		public UITimer NextEventTimer;
		public LabelLocalization EventComingSoonMessage;
		
		public ClanXPBar clanXPBar;

		public List<ClanPerkIndicatorPlate> PerkPlates = new List<ClanPerkIndicatorPlate>();

		public GameObject eventPanel;

		public ClanWarSchedulingPanel warSchedulingPanel;
		public GameObject warSchedulingButton;
		public LabelLocalization sheduleButtonLabel;

		public GameObject ClanPerksParentGO;

		public ClanWarOverviewLog warLog;
		
		public GameObject callToClanButton;

		private ClanState _clanState;
		private DateTime _nextEventTime;

		private bool _nextEventUpdate;
		/// <summary>
		/// While this is non-null, LateUpdate writes cycling loading dots into the rank and VP
		/// labels. UpdateEventPanel sets it to empty when it sends the request, and the leaderboard
		/// callback sets it to null.
		/// </summary>
		private string _updateLeaderboardText;

		private DoRarely _updateLeaderboardDoRarely;
		private DoRarely _timerDoRarely;
		private DoRarely _nextEventTimerDoRarely;
		private bool hasStarted = false;

		private void Start()
		{
			_timerDoRarely = new DoRarely();
			_timerDoRarely.Reset();

			_nextEventTimerDoRarely = new DoRarely();
			_nextEventTimerDoRarely.Reset();

			_updateLeaderboardDoRarely = new DoRarely();
			_updateLeaderboardDoRarely.Reset();

			// This per-second callback keeps the season countdown ticking. OnDestroy removes it,
			// guarded because Env.leaderboards may already be null by then.
			Env.leaderboards.OnNewSecond += UpdateView;

			GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe(this);

			clanXPBar.Init();
			
			hasStarted = true;
		}
		
		private void OnDestroy()
		{
			if (Env.leaderboards != null)
				Env.leaderboards.OnNewSecond -= UpdateView;

			GameMessenger.Get<MessageLeaderboardsUpdated>().Unsubscribe(this);
		}

		private void OnEnable()
		{
			Init();
			// Unity calls OnEnable before Start on the first activation, so the XP bar is first
			// set up by Start and is only set up again here on later re-enables.
			if(hasStarted)
			{
				clanXPBar.Init();
			}
			
			UpdateCallToClanButton();
		}
		
		private void UpdateCallToClanButton()
		{
			var permission = Env.play.GetCallToClanPermission();
			// XOR is true only when permission and visibility differ, for example permission true
			// with the button hidden, so SetActive runs only on a mismatch.
			var buttonDoesntMatchPermission = permission ^ callToClanButton.activeSelf;

			if(buttonDoesntMatchPermission)
			{
				callToClanButton.SetActive(permission);
			}
		}
		
		private void Update()
		{
			// While a season is active and EventStats isn't shown, the panel is rebuilt at the 60
			// interval. Outside a season, the next-season countdown is refreshed at the 1
			// interval.
			if (_timerDoRarely.DoEvery(60) && HasTrulyActiveClanSeason() && !EventStats.activeSelf)
				UpdateEventPanel();

			if (_nextEventTimerDoRarely.DoEvery(1) && !HasTrulyActiveClanSeason())
				UpdateNextEventTimer();
		}

		private bool HasTrulyActiveClanSeason()
		{
			// A season counts as active only when the leaderboards have a current season event and
			// the clan rules also report one.
			return Env.leaderboards.GetCurrentEventRef(EventType.ClanWarsSeasonEvent) != null &&
			       Env.clan.rules.HasActiveClanSeason();
		}

		private void LateUpdate()
		{
			if (_updateLeaderboardText != null)
			{
				if (_updateLeaderboardDoRarely.DoEvery(0.33f))
				{
					// The text cycles "", ".", "..", "..." and back to "", because only a length
					// above 2 resets it.
					if (_updateLeaderboardText.Length > 2)
						_updateLeaderboardText = "";
					else
						_updateLeaderboardText += ".";
				}

				// Both labels are overwritten every frame until the leaderboard response sets the
				// text to null.
				EventRank.nonLocalizedText = _updateLeaderboardText;
				EventVP.nonLocalizedText = _updateLeaderboardText;
			}
		}

		public void OnLeaderboardsUpdated()
		{
			UpdateEventPanel();
		}

		public void OnCallToClanButton()
		{
			PushNotificationDialog.Create();
		}

		public void OnInfoButton()
		{
		    // The dialog opens only when the clan environment exists and the player is in a clan.
		    if (Env.clan != null && Env.clan.rules != null && Env.clan.rules.IsInClan())
		    {
		        ClanOverviewDialog.Create(Env.clan.rules.GetClanState());
		    }
		}

		public void OnClanWarScheduleTapped()
		{
			if (warSchedulingPanel.gameObject.activeSelf)
				HideSchedulingPanel();
			else
				ShowSchedulingPanel();
		}
		
		public void OnGoToSeasonClicked()
		{
			var clanScreen = ScreensManager.Instance.GetCurrentScreen() as ClansScreen;

			if (clanScreen != null)
			{
				NGUIControlsLibrary.TabButton tabButton = null;
				// Leaders and other members see different tab sets, so the season tab is taken
				// from whichever set is visible. Nothing happens if neither set is visible or the
				// current screen isn't a ClansScreen.
				if (clanScreen.ClanLeaderTabButtons.activeSelf == true)
				{
					tabButton = clanScreen.tbSeason;
				}
				else if (clanScreen.ClanMembersTabButtons.activeSelf ==  true)
				{
					tabButton = clanScreen.tbSeasonOther;
				}

				if (tabButton != null)
				{				
					clanScreen.TabControl.SelectItem(tabButton);
				}
			}
		}

		public void OnTrophyClicked()
		{
		}
		
		public void OnGoToContributionClicked()
		{
			ScreensManager.Instance.SwitchTo<ClanContributionScreen>();
		}

		private void Init()
		{
			_clanState = Env.clan.rules.GetClanState();

			// Init always starts with the event panel shown and the scheduling panel hidden.
			HideSchedulingPanel();
			
			var currentLevelRef = Env.clan.rules.FindClanLevelByXp(_clanState.exp);
			InitClanPerks(currentLevelRef);
			
			Refresh();
		}
		
		private void InitClanPerks(ClanLevelRef currentLevelRef)
		{
			List<string> gameplay_effects = Env.clan.rules.GetGameplayEffectsFromPerks();
			ClanPerksParentGO.SetActive(gameplay_effects.Count > 0);
			
			// Effects beyond the number of plates are not shown, and plates beyond the number of
			// effects are left untouched.
			var perksNum = Mathf.Min(gameplay_effects.Count, PerkPlates.Count);

			for (int i = 0; i < perksNum; i++)
			{
				var gameplayEffectRef = Env.play.reference.Get<GameplayEffectRef>(gameplay_effects[i]);
				
				PerkPlates[i].gameObject.SetActive(true);
				PerkPlates[i].SetupIcon(gameplayEffectRef.prefab);
				
				// Levels are 1-based, so level 3 reads valuesByLevel[2]. The fraction becomes a
				// percent: 0.125 gives "+12.5%", and 0.05 gives "+5%" because "0.##" drops
				// trailing zeros.
				float bonusValue = gameplayEffectRef.valuesByLevel[currentLevelRef.level - 1] * 100;
				PerkPlates[i].SetupBonus(bonusValue > 0 ? string.Format("+{0:0.##}%", bonusValue) : "-", gameplayEffectRef.lid_hint);
				// A bonus of zero or below shows "-" and locks the plate.
				PerkPlates[i].SetLockPlate(bonusValue <= 0);
			}
		}

		private void Refresh()
		{
			ClanName.nonLocalizedText = Localization.Strings.GetStringFormat("LID_CLAN_WITH_NAME", _clanState.name);
			MembersCount.nonLocalizedText = _clanState.members_count.ToString();
			MembersCountMax.nonLocalizedText = "/" + Env.play.rules.consts.ClanMembersCountMax;

			UpdateEventPanel();
		}
		
		private void ShowSchedulingPanel()
		{
			eventPanel.SetActive(false);
			warSchedulingPanel.gameObject.SetActive(true);
			warSchedulingPanel.Init(false);
			sheduleButtonLabel.nonLocalizedText = Localization.Strings.GetString("LID_WAR_BACK_SCHEDULE");
		}

		private void HideSchedulingPanel()
		{
			eventPanel.SetActive(true);
			warSchedulingPanel.gameObject.SetActive(false);
			sheduleButtonLabel.nonLocalizedText = Localization.Strings.GetString("LID_VIEW_SCHEDULE");
		}

		private void UpdateEventPanel()
		{
			var currentRef = Env.leaderboards.GetCurrentEventRef<ClanWarSeasonRef>(EventType.ClanWarsSeasonEvent);
			var timeRemaining = Env.leaderboards.GetCurrentEventRemainingTime(EventType.ClanWarsSeasonEvent);
			
			// All three must hold: a remaining time, a season reference, and an active season in
			// the clan rules.
			bool hasCurrentClanEvent = timeRemaining.HasValue && currentRef != null && Env.clan.rules.HasActiveClanSeason();

			ClanEventPanel.SetActive(hasCurrentClanEvent);
			ClanNotInEventPanel.SetActive(!hasCurrentClanEvent);
			
			warSchedulingButton.SetActive(hasCurrentClanEvent);
			ClanEventButtonPanel.SetActive(hasCurrentClanEvent);

			if (hasCurrentClanEvent)
			{
				// The localized prefix is followed directly by the season number.
				EventName.nonLocalizedText = Localization.Strings.GetStringFormat("LID_SEASON_NUMBER") + currentRef.seasonNumber;
				UpdateView(timeRemaining, EventType.ClanWarsSeasonEvent);

				if (currentRef != null && currentRef.rewards.Count > 0)
				{
					// Only the first reward entry is shown as the grand prize.
					InitGrandPrize(currentRef.rewards[0]);
				}

				// The empty text starts the loading dots in LateUpdate until the response arrives.
				_updateLeaderboardText = string.Empty;
				Env.telbeto.GetLeaderboardClanEntry(Env.leaderboards.GetCurrentEventTelbeToName(EventType.ClanWarsSeasonEvent),
				                                  Env.clan.rules.GetClanName(), delegate(zenmetor.Telbeto.GetLeaderboardEntriesMessage message)
				                                  {
					// When the request fails, nothing in this callback runs, so the dots keep
					// cycling.
					if (message.succeeded)
					{
						// With no entries the rank stays 0, and 0 is the value analytics records.
						int rank = 0;
						zenmetor.Telbeto.RankedLeaderboardEntry r = null;
						
						if (message.response.entries.Count > 0)
						{
							r = message.response.entries[0];
							rank = (int) r.entryValueRank;
						}

						Analytics.Calculator.SaveClanEventRank(rank);
						
						if (r != null)
						{
							// Clearing the text stops LateUpdate from overwriting the animated
							// values.
							_updateLeaderboardText = null;
							EventRank.SetCountAndAnimate(r.entryValueRank, delegate(float f) { return ((long) f).ToString(); });
							EventVP.SetCountAndAnimate(r.value, delegate(float f) { return ((long) f).ToString(); });
						}
						else
						{
							_updateLeaderboardText = null;
							EventRank.nonLocalizedText = Localization.Strings.GetString("LID_N_A");
							EventVP.nonLocalizedText = "0";
						}
					}
				});
			}
			else
			{
				HideSchedulingPanel();
				// The next season time comes from the "clan_timer" reference string. When that
				// string is empty, the previous _nextEventTime is kept.
				var dataStr = RefUtils.GetStringOrDefault(Env.play.reference, "clan_timer", "");
				
				if (!string.IsNullOrEmpty(dataStr))
				{
					_nextEventTime = DateTime.UtcNow;
					DateTime.TryParse(dataStr, out _nextEventTime);
				}

				UpdateNextEventTimer();
			}
		}

		private void UpdateNextEventTimer()
		{
			var wasActive = NextEventTimer.gameObject.activeSelf;
			// The timer is shown only while the next season time is now or later by server time.
			// Remaining seconds are truncated to int, so 90.7 s becomes 90.
			NextEventTimer.gameObject.SetActive(_nextEventTime >= Env.serverTime.UtcNow);
			NextEventTimer.UpdateTimer((int) (_nextEventTime - Env.serverTime.UtcNow).TotalSeconds);

			// Comparing against the state captured before SetActive catches only the moment the
			// timer hides or shows, so the text change and sync happen once per transition.
			if (wasActive && !NextEventTimer.gameObject.activeSelf)
			{
				// event is no longer considered next, wait for the switch
				EventComingSoonMessage.nonLocalizedText = Localization.Strings.GetString("LID_CLAN_SEASON_COMING_SOON");
				Env.leaderboards.SyncIfNeeded();
			}
			if (!wasActive && NextEventTimer.gameObject.activeSelf)
			{
				// next event is far away, in most cases it will refer to a new event
				// no sync is needed
				EventComingSoonMessage.nonLocalizedText = Localization.Strings.GetString("LID_NEXT_CLAN_SEASON_COMING_SOON");
			}
		}

		private void InitGrandPrize(ClanWarSeasonRewardRef reward)
		{
			PlayerWeaponRef weapon = null;
			StoreItemRef storeItem = null;

			// Exactly one item that is a weapon gets the weapon plate. Any other reward, such as
			// several items or one item that is not a weapon, goes to the generic reward plate
			// along with its place range.
			if(reward.store_items.Count == 1)
			{
				storeItem = reward.store_items[0];
				weapon = storeItem.item as PlayerWeaponRef;
			}

			weaponGrandPlate.gameObject.SetActive(weapon != null);
			rewardGrandPlate.gameObject.SetActive(weapon == null);

			if (weapon != null)
			{
				weaponGrandPlate.Init(weapon);
			}
			else
			{
				rewardGrandPlate.Init(reward.store_items, reward.place_from, reward.place_to,PVPEventPlaceRewardPlate.State.CLAN, null);
			}
		}

		private void UpdateView(TimeSpan? timeRemaining, EventType eventType)
		{
			// This receives every per-second leaderboard tick, but only the clan season type is
			// handled.
			if (eventType != EventType.ClanWarsSeasonEvent)
				return;
			
			if(Env.clan.rules.HasActiveClanSeason())
			{
				if (timeRemaining.HasValue)
					EventTimer.UpdateTimer((int) timeRemaining.Value.TotalSeconds);
				else
					UpdateEventPanel();
			}
		}
	}
}
