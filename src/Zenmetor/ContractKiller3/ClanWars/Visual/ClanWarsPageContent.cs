/*
 * Drives the clan war tab: about once a second it refreshes the war countdown and switches between
 * the in-war, find-opponent and next-event panels. Once a war is running, Restart builds the
 * attacker field from the field rules, listens for cell updates and fills the trophy, enemy clan
 * and time labels. Selecting a cell scrolls to it and opens an info popup, and confirming that
 * popup starts a fight. War state comes from the base page's _warRules, _clanState and
 * _memberInfoByPlayerId and from the global Env.clan. When no turns remain, a finished popup is
 * queued until field animations stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;
using Zenmetor.Localization;
using UnityEngine;
using EventType = Zenmetor.ContractKiller3.Model.EventType;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public class ClanWarsPageContent : ClanWarFieldPageContent
	{
		private const string CELL_INFO_POPUP_PREFAB = "ClanWars/Prefabs/CellInfoPopup";

		private const string CLAN_INFO_FINISHED_POPUP_PREFAB = "ClanWars/Prefabs/CellInfoPopup";

		public LabelLocalization trophiesWonLabel;

		public LabelLocalization trophiesTotalLabel;

		public LabelLocalization defenderClanNameLabel;

		public LabelLocalization timeLabel;

		public GameObject clanInWarPanel;

		public GameObject clanNotInWarFindOpponentPanel;

		public GameObject clanNotInWarEventPanel;

		public UITimer nextEventTimer;

		public LabelLocalization eventComingSoonMessage;

		private ActionSequence _showClanWarFinishedPopupAction;

		private AttackerFieldController _attackerController;

		/// <summary>
		/// Polled in Update with a one-second period, so RefreshTime and UpdateStatus do not run on
		/// every frame.
		/// </summary>
		private DoRarely _timerDoRarely = new DoRarely();

		private CellInfoPopup _cellInfoPopup;

		private ClanWarFinishedPopup _clanWarFinishedPopup;

		/// <summary>
		/// Static, so the tab-entered report is shared across all instances and sent at most once
		/// per app run.
		/// </summary>
		private static bool _playhavenSent;

		private void Update()
		{
			if (_timerDoRarely.DoEvery(1f))
			{
				RefreshTime();
				UpdateStatus();
			}
		}

		protected override void Start()
		{
			base.Start();
			if (!_playhavenSent)
			{
				_playhavenSent = true;
				Env.playhaven.ClanWarTabEntered();
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// Opens the finished popup right away, without waiting for animations, when the war is
			// valid and still running but has no turns left.
			if (_warRules.IsWarValid() && IsWar() && !_warRules.HasAnyTurns())
			{
				OpenClanWarFinishedPopup();
			}
			UpdateStatus();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			// Cancels a pending finished-popup sequence so it cannot fire while the page is
			// hidden.
			Stop();
		}

		protected override void Awake()
		{
			base.Awake();
			// Restart runs on every clan war state update, and the finished-popup check runs when
			// the rules report no more turns. OnDestroy removes both, and Delegate.Remove matches
			// on target and method, so new delegate instances unsubscribe correctly.
			Env.clan.warStateUpdated = (Action)Delegate.Combine(Env.clan.warStateUpdated, new Action(Restart));
			Env.clan.warRules.noMoreTurnsInWar = (Action)Delegate.Combine(Env.clan.warRules.noMoreTurnsInWar, new Action(TryToOpenClanWarFinishedPopup));
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Env.clan.warStateUpdated = (Action)Delegate.Remove(Env.clan.warStateUpdated, new Action(Restart));
			Env.clan.warRules.noMoreTurnsInWar = (Action)Delegate.Remove(Env.clan.warRules.noMoreTurnsInWar, new Action(TryToOpenClanWarFinishedPopup));
		}

		[ContextMenu("Restart")]
		protected override void Restart()
		{
			// Exits early when the player has no clan or the war is over, which leaves the current
			// field as it is.
			if (!Env.clan.rules.IsInClan())
			{
				return;
			}
			if (_warRules.IsWarFinished(Env.serverTime.UtcNow))
			{
				return;
			}
			if (_attackerController == null)
			{
				// Looked up only once, inactive children included, and the first match is taken.
				// The selection hook is added only here, so a repeated Restart does not subscribe
				// it twice.
				_attackerController = base.gameObject.GetComponentsInChildren<AttackerFieldController>(includeInactive: true)[0];
				_attackerController.selectedCellChanged = (Action<CellGui, CellGui>)Delegate.Combine(_attackerController.selectedCellChanged, new Action<CellGui, CellGui>(OnSelectedCellChanged));
			}
			base.Restart();
			// Added on each Restart; Clear removes it, but only when a war exists.
			_warRules.GetFieldRules().cellUpdated.AddListener(OnCellUpdated);
			GenerateAttackerField();
			UpdateWinState();
			UpdateView();
			RefreshTime();
			NGUITools.SetActive(base.gameObject, state: true);
		}

		protected void UpdateWinState()
		{
			if (_warRules.GetWar() != null)
			{
				// Writes the won and total trophy counts into the labels as plain numbers.
				_warRules.CalculateTrophies(out var current, out var total);
				trophiesWonLabel.nonLocalizedText = current.ToString();
				trophiesTotalLabel.nonLocalizedText = total.ToString();
			}
		}

		protected void UpdateView()
		{
			string nonLocalizedText = string.Empty;
			if (_warRules.GetWar() != null)
			{
				// The enemy clan id goes straight into the defender label, which stays empty when
				// there is no war.
				nonLocalizedText = _warRules.GetWar().enemyClanId;
			}
			defenderClanNameLabel.nonLocalizedText = nonLocalizedText;
		}

		private void RefreshTime()
		{
			// The countdown label is hidden whenever there is no war.
			timeLabel.gameObject.SetActive(_warRules.GetWar() != null);
			if (_warRules.GetWar() != null)
			{
				DateTime utcNow = Env.serverTime.UtcNow;
				DateTime endTime = _warRules.GetWar().endTime;
				if (utcNow < endTime)
				{
					TimeSpan span = endTime - utcNow;
					// For example, 1 h 5 min 9 s left gives "01H 05M 09S", wrapped in NGUI colour
					// tags and inserted into the localized time-left text.
					timeLabel.nonLocalizedText = Strings.GetStringFormat("LID_TIME_LEFT", string.Format("[52DB94]{0:D2}H {1:D2}M {2:D2}S[-]", span.Hours, span.Minutes, span.Seconds));
				}
				else if (Env.clan.warRules.CanStartNewWar(Env.serverTime.UtcNow))
				{
					// After the end time, when a new war may start, this only asks the clan to
					// refresh its war and leaves the label alone.
					Env.clan.UpdateClanWar(null, false);
				}
			}
		}

		protected override void Clear()
		{
			base.Clear();
			if (_warRules.GetWar() != null)
			{
				_warRules.GetFieldRules().cellUpdated.RemoveListener(OnCellUpdated);
			}
		}

		protected override bool IsWarPlate()
		{
			return true;
		}

		protected override void OnSelectedCellChanged(CellGui prev, CellGui current)
		{
			base.OnSelectedCellChanged(prev, current);
			// A popup is attached on deselection (current is null) or while the war is unfinished,
			// so picking a cell after the war ends opens nothing.
			if (!(current != null) || !Env.clan.warRules.IsWarFinished(Env.serverTime.UtcNow))
			{
				AttachPopup(current);
			}
		}

		private void GenerateAttackerField()
		{
			ClanWarsFieldRules fieldRules = _warRules.GetFieldRules();
			for (int i = 0; i < fieldRules.height; i++)
			{
				for (int j = 0; j < fieldRules.width; j++)
				{
					ClanWarsCellData cell = fieldRules[i, j];
					_attackerController.AddToField(cell);
				}
			}
			_attackerController.CreateGrid();
			_attackerController.Center();
		}

		private void ShowPanelForCell(CellGui gui)
		{
			if (gui == null)
			{
				GameMessenger.Get<ShowTrapsPanelMessage>().SendHide();
				return;
			}
			ClanWarsCellData cell = gui.cell;
			// The traps panel appears only for cells that have a defender and ended in Lose or
			// Win; every other cell hides it.
			if (!cell.hasDefender || (cell.status != CellStatus.Lose && cell.status != CellStatus.Win))
			{
				GameMessenger.Get<ShowTrapsPanelMessage>().SendHide();
				return;
			}
			// Sends the trap levels for the cell's coordinate together with a set of the traps
			// that are deactivated there.
			GameMessenger.Get<ShowTrapsPanelMessage>().SendShow(_warRules.GetTrapLevels(gui.coord), new HashSet<string>(_clanState.trapsState.GetDeactivatedTraps(gui.coord)));
		}

		private void AttachPopup(CellGui cell)
		{
			if (cell == null)
			{
				// Deselection destroys any open popup and hides the traps panel through
				// ShowPanelForCell(null).
				if (_cellInfoPopup != null)
				{
					_cellInfoPopup.Destroy();
					_cellInfoPopup = null;
				}
				ShowPanelForCell(cell);
			}
			else
			{
				// The popup is created only after scrolling to the cell finishes. Touch input
				// stays locked while it is open and is unlocked, with the selection reset, when it
				// closes. CanAttackCell goes in as a lambda, so it is evaluated whenever the popup
				// asks.
				_attackerController.ScrollTo(cell.transform, delegate
				{
					_attackerController.touchLocked = true;
					_cellInfoPopup = CellInfoPopup.CreateForCell(cell, () => CanAttackCell(cell));
					_cellInfoPopup.confirmed += OnCellInfoPopupClicked;
					_cellInfoPopup.closed += delegate
					{
						_attackerController.ResetSelection();
						_attackerController.touchLocked = false;
					};
					ShowPanelForCell(cell);
				});
			}
		}

		private void TryToOpenClanWarFinishedPopup()
		{
			if (!IsWar())
			{
				return;
			}
			// Cancels any earlier pending sequence, so only one wait for the finished popup is
			// active at a time.
			Stop();
			// Waits until the attacker controller exists and has no animations playing, then opens
			// the popup.
			_showClanWarFinishedPopupAction = new ActionSequence(new ActionTrigger(() => _attackerController != null && !_attackerController.isPlayingAnimations), new ActionCall(delegate
			{
				OpenClanWarFinishedPopup();
			}));
			_showClanWarFinishedPopupAction.Start();
		}

		private void Stop()
		{
			if (_showClanWarFinishedPopupAction != null)
			{
				_showClanWarFinishedPopupAction.Terminate();
				_showClanWarFinishedPopupAction = null;
			}
		}

		private void OpenClanWarFinishedPopup()
		{
			// Skips creation while a finished popup reference is already held.
			if (_clanWarFinishedPopup == null)
			{
				_clanWarFinishedPopup = ClanWarFinishedPopup.Create();
			}
		}

		private bool CanAttackCell(CellGui cell)
		{
			// Attacking needs two things: the current member is allowed to attack now, and the
			// cell is Available or Lose.
			return Env.clan.warRules.PlayerCanAttack(Env.clan.rules.GetCurrentMember().player_info.playerId, Env.serverTime.UtcNow) && (cell.cell.status == CellStatus.Available || cell.cell.status == CellStatus.Lose);
		}

		private void OnCellInfoPopupClicked()
		{
			// Reads the controller's selection at the moment of confirmation, not the cell the
			// popup was built for.
			CellGui cellGui = _attackerController.selectedCell;
			if (cellGui != null)
			{
				// After the download dialog, the callback fetches the cell again by coordinate, so
				// the status it checks is current. A fight starts only if the cell is still
				// Available or Lose.
				GirlDownloadPacksDialog.Create(Env.play.GetRequiredDLCPacksForPVP(), true, delegate
				{
					ClanWarsCellData cell = Env.clan.warRules.GetFieldRules()[cellGui.coord];
					switch (cell.status)
					{
					case CellStatus.Available:
					case CellStatus.Lose:
						_warRules.StartFight(cell.ToCoord(), Env.clan.rules.GetCurrentMember().player_info.playerId);
						break;
					}
				});
			}
			// Unsubscribes after the first confirmation, so a single popup can trigger this
			// handler only once.
			_cellInfoPopup.confirmed -= OnCellInfoPopupClicked;
		}

		private void OnCellUpdated(ClanWarsCellData cell)
		{
			// Trophies refresh on every cell update. Member views refresh only for Fight or Win
			// cells, for each fight attacker found in _memberInfoByPlayerId.
			UpdateWinState();
			if (cell.status != CellStatus.Fight && cell.status != CellStatus.Win)
			{
				return;
			}
			foreach (ClanWarsFight fight in Env.clan.warRules.GetFightsAt(cell.ToCoord()))
			{
				ClanWarsMemberInfo memberInfo = null;
				_memberInfoByPlayerId.TryGetValue(fight.attackerPlayerId, out memberInfo);
				if (memberInfo != null)
				{
					memberInfo.UpdateView();
				}
			}
		}

		private bool HasTrulyActiveClanSeason()
		{
			// A season counts only if the leaderboards have a current season event and the clan
			// rules also report an active season.
			return Env.leaderboards.GetCurrentEventRef(EventType.ClanWarsSeasonEvent) != null && Env.clan.rules.HasActiveClanSeason();
		}

		private bool IsWar()
		{
			bool warFinished = Env.clan.warRules.IsWarFinished(Env.serverTime.UtcNow);
			bool activeSeason = HasTrulyActiveClanSeason();
			return Env.clan.rules.IsInClan() && !warFinished && activeSeason;
		}

		private void UpdateStatus()
		{
			bool seasonEngaged = !string.IsNullOrEmpty(Env.clan.rules.GetClanState().seasonEngaged);
			bool warInProgress = Env.clan.IsClanWarInProgress();
			// Reads the in-war panel's state before it is changed below, which catches the switch
			// from not shown to in progress; moving this line after the SetGameObjectActive calls
			// would hide that switch.
			bool warJustStarted = !clanInWarPanel.activeSelf && warInProgress;
			bool canStartNewWar = Env.clan.warRules.CanStartNewWar(Env.serverTime.UtcNow);
			// The three panels are mutually exclusive. The in-war panel shows during a war.
			// Otherwise find-opponent shows if a war can start and the clan is engaged, and the
			// event panel shows in every remaining case.
			SetGameObjectActive(clanNotInWarFindOpponentPanel, !warInProgress && canStartNewWar && seasonEngaged);
			SetGameObjectActive(clanNotInWarEventPanel, !warInProgress && (!canStartNewWar || !seasonEngaged));
			SetGameObjectActive(clanInWarPanel, warInProgress);
			if (warJustStarted)
			{
				// On war start, records the active time slot and schedules the delayed Restart.
				ClanWarSeasonRef.TimeSlot timeSlot = Env.clan.warRules.GetCurrentActiveTimeSlot(Env.serverTime.UtcNow);
				Env.clan.RegisterLastWarSlotTime(timeSlot);
				StartCoroutine(RestartCoro());
			}
			if (warInProgress)
			{
				return;
			}
			// With no war running, the timer shows if the clan is engaged or no war can start. If
			// a war could start but the clan is not engaged, the timer is hidden and the
			// lack-of-members text is shown.
			if (seasonEngaged || !canStartNewWar)
			{
				UpdateNextWarTimer(seasonEngaged);
				return;
			}
			SetGameObjectActive(nextEventTimer.gameObject, active: false);
			eventComingSoonMessage.nonLocalizedText = Strings.GetString("LID_LACK_MEMBER_FOR_WAR_START");
		}

		private IEnumerator RestartCoro()
		{
			// Spaces the work across frames: two frames pass before Restart, one before the
			// members list update and one before the draw calls are forced.
			yield return null;
			yield return null;
			Restart();
			yield return null;
			UpdateClanMembersList();
			yield return null;
			UIUtil.ImmediatelyCreateDrawCalls(membersListScroll.gameObject, true);
		}

		private void SetGameObjectActive(GameObject go, bool active)
		{
			// Calls SetActive only when the state actually changes.
			if (go.activeSelf != active)
			{
				go.SetActive(active);
			}
		}

		private void UpdateNextWarTimer(bool permitWar)
		{
			// First searches the clan's warSlots for today. If nothing fits, it searches tomorrow,
			// using schedulingWarSlots when non-empty and warSlots otherwise. For example, if
			// today's slot start is 18:00 and now is 20:00, it is rejected and tomorrow's 18:00 is
			// used if it falls before season end.
			DateTime utcNow = Env.serverTime.UtcNow;
			DateTime slotStartTime = utcNow;
			int slotIndex = -1;
			ClanWarSeasonRef currentEventRef = Env.leaderboards.GetCurrentEventRef<ClanWarSeasonRef>(EventType.ClanWarsSeasonEvent);
			if (currentEventRef != null)
			{
				TimeSpan? currentEventRemainingTime = Env.leaderboards.GetCurrentEventRemainingTime(EventType.ClanWarsSeasonEvent);
				if (currentEventRemainingTime.HasValue)
				{
					DateTime seasonEnd = utcNow.Add(currentEventRemainingTime.Value);
					List<ClanWarSeasonRef.TimeSlot> slots = currentEventRef.slots;
					List<int> warSlots = Env.clan.rules.state.warSlots;
					slotIndex = FindTheNearestSlot(utcNow, warSlots, slots, seasonEnd, ref slotStartTime);
					if (slotIndex == -1)
					{
						List<int> schedulingWarSlots = Env.clan.rules.state.schedulingWarSlots;
						DateTime nextDay = utcNow.AddDays(1.0);
						if (schedulingWarSlots != null && schedulingWarSlots.Count > 0)
						{
							slotIndex = FindTheNearestSlot(nextDay, schedulingWarSlots, slots, seasonEnd, ref slotStartTime);
						}
						else
						{
							slotIndex = FindTheNearestSlot(nextDay, warSlots, slots, seasonEnd, ref slotStartTime);
						}
					}
				}
			}
			// An index of -1 means no slot fits inside the current season, so the timer is hidden
			// and the new-season message shown.
			SetGameObjectActive(nextEventTimer.gameObject, slotIndex != -1);
			if (slotIndex == -1)
			{
				eventComingSoonMessage.nonLocalizedText = Strings.GetString("LID_NEXT_WAR_WILL_START_WITH_NEW_SEASON");
				return;
			}
			// The cast truncates the remaining time to whole seconds, which become the timer
			// value.
			nextEventTimer.UpdateTimer((int)(slotStartTime - utcNow).TotalSeconds);
			if (permitWar)
			{
				eventComingSoonMessage.nonLocalizedText = Strings.GetString("LID_NEXT_WAR_WILL_START_IN");
			}
			else
			{
				// permitWar is false when the clan is not engaged in the season, so the next-war
				// text gets the lack-of-members text as a prefix.
				eventComingSoonMessage.nonLocalizedText = Strings.GetString("LID_LACK_MEMBER_FOR_WAR_START") + ". " + Strings.GetString("LID_NEXT_WAR_WILL_START_IN");
			}
		}

		private int FindTheNearestSlot(DateTime time, List<int> slotIndices, List<ClanWarSeasonRef.TimeSlot> timeSlots, DateTime seasonEnd, ref DateTime slotStartTime)
		{
			// Returns the first index in list order, not the earliest start time, whose start on
			// the given date is after the real current time and before season end. Indices beyond
			// timeSlots are skipped, and slotStartTime stays unchanged when nothing matches.
			int result = -1;
			if (timeSlots != null && timeSlots.Count > 0)
			{
				DateTime utcNow = Env.serverTime.UtcNow;
				for (int i = 0; i < slotIndices.Count; i++)
				{
					int slotIndex = slotIndices[i];
					if (slotIndex < timeSlots.Count)
					{
						ClanWarSeasonRef.TimeSlot timeSlot = timeSlots[slotIndex];
						DateTime startTime = timeSlot.GetStartTimeForDate(time);
						if (startTime > utcNow && startTime < seasonEnd)
						{
							result = slotIndex;
							slotStartTime = startTime;
							break;
						}
					}
				}
			}
			return result;
		}
	}
}
