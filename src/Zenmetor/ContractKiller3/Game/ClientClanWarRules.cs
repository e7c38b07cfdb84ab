/*
 * Drives the client side of a clan war: starting and finishing fights against the game server,
 * applying queued server pushes, keeping per-cell fight timers, computing defender "bridges" and
 * paging the war battle log. Each fight start is wrapped in a locally built push and goes through
 * the same push queue as real server pushes, so fights and remote events are handled in one order.
 * Server clan-war state updates and field cell updates drive the shared caches: the timers, the
 * push queue and the bridges map are rebuilt or dropped there. The constructor subscribes to
 * global events and ShutDown must be called to remove those subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.ClanWars.Visual;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;
using Zenmetor.Localization;
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;
using Analytics;

namespace Zenmetor.ContractKiller3.Game
{
	/// <summary>
	/// Extends the shared clan-war rules with client-only networking, UI flow and caches, and
	/// exposes bridge data through IBridgesProvider.
	/// </summary>
	public class ClientClanWarRules : ClanWarRules, IBridgesProvider
	{
		/// <summary>
		/// One server-time timer per cell with a fight in progress; when one fires the cell is
		/// re-checked against the server.
		/// </summary>
		private Dictionary<Coord, WaitForServerTimeAction> _updateTimers = new Dictionary<Coord, WaitForServerTimeAction>();
		/// <summary>
		/// Holds push handlers, both real server pushes and local start-fight pushes; it is cleared
		/// whenever state is resynced or replaced.
		/// </summary>
		private GameActionQueue _pushesQueue = new GameActionQueue();
		/// <summary>
		/// Opponent of the last duel started here, kept so the result dialog shown after finishing
		/// can display it.
		/// </summary>
		private OpponentStatsPVP _lastWarDuelOpponentStats;
		/// <summary>
		/// Battle log cache keyed by page index; each stored page is sorted newest first.
		/// </summary>
		private Dictionary<int, List<ClanWarBattleLogEntry>> _clanWarBattleLog = new Dictionary<int, List<ClanWarBattleLogEntry>>();
		/// <summary>
		/// Defender id to (cell to bridge index); null means stale, and it is rebuilt lazily on the
		/// next lookup.
		/// </summary>
		private Dictionary<string, Dictionary<Coord, int>> _bridgesMap;

		/// <summary>
		/// Raised for each queued push handler that should be executed, so listeners can play it
		/// out.
		/// </summary>
		public Action<HandleAttackerPushAction> pushReceived;
		/// <summary>
		/// Raised when the war is still running but every non-empty cell is already won.
		/// </summary>
		public Action noMoreTurnsInWar;

		/// <summary>
		/// Subscribes to server pushes, war state updates and cell updates; these stay active until
		/// ShutDown removes them.
		/// </summary>
		public ClientClanWarRules(PlayRules playRules, ClanRules clanRules, ClanWarsFieldRules fieldRules, ClanWarsDefenderRules defenderRules)
			: base(playRules, clanRules, fieldRules, defenderRules)
		{
			Env.serverPushes.pushReceived += OnPushReceived;
			Env.clan.warStateUpdated += OnStateUpdated;

			_fieldRules.cellUpdated.AddListener(OnCellUpdated);
		}

		/// <summary>
		/// The handler currently run by the push queue, or null when the current action is not a
		/// push handler.
		/// </summary>
		public HandleAttackerPushAction lastUnhandledPush { get { return _pushesQueue.currentAction as HandleAttackerPushAction; } }

		public void ShutDown()
		{
			Env.serverPushes.pushReceived -= OnPushReceived;
			Env.clan.warStateUpdated -= OnStateUpdated;

			_fieldRules.cellUpdated.RemoveListener(OnCellUpdated);
		}

		/// <summary>
		/// A war counts as valid only while the player is in a clan and the war has both a field id
		/// and an enemy clan id.
		/// </summary>
		public bool IsWarValid()
		{
			if (_clanRules.IsInClan() && !string.IsNullOrEmpty(GetWar().clanWarFieldId) && !string.IsNullOrEmpty(GetWar().enemyClanId))
				return true;

			return false;
		}	

		/// <summary>
		/// Checked against server time: the war must be valid and not finished, the clan must be
		/// engaged in a season, and the season end must still lie ahead.
		/// </summary>
		public bool IsWarInProgress()
		{
			var curTime = Env.serverTime.UtcNow;	
			return IsWarValid() && !IsWarFinished(curTime) && !string.IsNullOrEmpty(_clanRules.GetClanState().seasonEngaged) && _clanRules.state.seasonEnd > curTime;
		}

		/// <summary>
		/// Projects the coord's trap states to trap id and level only.
		/// </summary>
		public Dictionary<string, int> GetTrapLevels(Coord coord)
		{
			var trapsDict = _clanRules.state.trapsState.GetTrapsForCoord(coord);
			return trapsDict.ToDictionary(kv => kv.Key, kv => kv.Value.lvl);
		}

		/// <summary>
		/// Returns false outside a clan, after the war is finished, or when every non-empty cell
		/// has Win status; otherwise a turn remains.
		/// </summary>
		public bool HasAnyTurns()
		{
			if (!_clanRules.IsInClan() || IsWarFinished(Env.serverTime.UtcNow))
				return false;

			bool win = true;

			// The callback returns !win, so it reports true as soon as one non-empty cell is not
			// Win; empty cells never affect the result.
			_fieldRules.cellRefWalker.GoThroughAll(cell =>
			{
				if (cell.type != CellType.Empty)
				{
					win &= _fieldRules[cell.ToCoord()].status == CellStatus.Win;
				}
				return !win;
			});

			if (win)
				return false;

			return true;
		}

		/// <summary>
		/// Only the cached battle log is dropped; fights, timers and bridges are left as they are.
		/// </summary>
		public void Reset()
		{
			ClearClanWarBattleLog();
		}

		/// <summary>
		/// Collects every fight at this coord from all fight logs, finished or not.
		/// </summary>
		public List<ClanWarsFight> GetFightsAt(Coord coord)
		{
			List<ClanWarsFight> foundFights = new List<ClanWarsFight>();
			foreach (KeyValuePair<string, ClanWarsFightsLog> fightsLog in GetState().warFightsLog)
			{
				foreach (ClanWarsFight fight in fightsLog.Value.fights)
				{
					if (fight.coord.Equals(coord))
						foundFights.Add(fight);
				}
			}

			return foundFights;
		}

		/// <summary>
		/// Returns the first unfinished fight found at the coord, or null.
		/// </summary>
		public ClanWarsFight GetActiveFightByCoord(Coord coord)
		{
			foreach (KeyValuePair<string, ClanWarsFightsLog> fightsLog in GetState().warFightsLog)
			{
				foreach (ClanWarsFight fight in fightsLog.Value.fights)
				{
					if (fight.coord.Equals(coord) && !fight.finished)
						return fight;
				}
			}

			return null;
		}

		/// <summary>
		/// The attacker id is read before the request so it matches the player who fought even if
		/// the reply comes later.
		/// </summary>
		public void FinishFight(MissionResult missionResult)
		{
			string attackerPlayerId = Telbeto.Instance.playerInfo.playerId;
			DialogWait.ShowModal();

			// The reply clears the mission and PvP reward on every branch; only NO_ERROR applies
			// the result, and every other code shows a dialog whose OK button ends the duel.
			Env.cgs.SendCmd_finishFight(new FinishFightCmdParams { clanWarEnd = GetWar().endTime, result = missionResult }, (response) =>
					{
						Env.gameAnalytics.PROG__MISSION_ENDED(missionResult.win, true);
						Calculator.SetPlayerPVPReward(null);
						PrototypeGame.Mission = null;

						bool proceedAfterWarError = false;

						switch (response.errorCode)
						{
							case ClanWarRules.ErrorCode.NO_ERROR:
								ProcessFinishFight(attackerPlayerId, missionResult.win, response.reward);
								proceedAfterWarError = true;
								break;

							case ClanWarRules.ErrorCode.WAR_ENDED:
								StandardDialog.CreateOK(Strings.GetString("ERROR"), Strings.GetString("LID_CLAN_WAR_ALREADY_ENDED"), FinalizeDuel);
								break;

							case ClanWarRules.ErrorCode.FIGHT_ALREADY_ENDED:
								StandardDialog.CreateOK(Strings.GetString("ERROR"), Strings.GetString("LID_CLAN_WAR_FIGHT_ALREADY_ENDED"), FinalizeDuel);
								break;

							default:
								StandardDialog.CreateOK(Strings.GetString("LID_UNKNOWN_ERROR"), response.errorCode.ToString(), FinalizeDuel);
								break;
						}

						// On any error the consumables spent in the mission go back to the
						// inventory, since the server did not accept the fight result.
						if (!proceedAfterWarError)
						{
							ReturnDuelConsumables(missionResult);
						}

						// Resumes the notifications paused in ProcessStartFight, then removes the
						// wait dialog and clears the gameplay flag set in StartFight.
						Env.helpShift.ResumeDisplayNotifications();

						DialogWait.HideModal();

						Env.flags.Reset(EnvFlags.GameplayRunning);
					});
		}

		/// <summary>
		/// Applies a finished fight locally through the FinishFight override, which also checks for
		/// remaining turns.
		/// </summary>
		public void ProcessFinishFight(string attackerPlayerId, bool win, RewardData reward)
		{
			_playRules.SetBragData(attackerPlayerId, attackerPlayerId, false);
			string curMemberId = _clanRules.GetCurrentMember().player_info.playerId;
			var curTime = Env.serverTime.UtcNow;
			FinishFight(string.Empty, attackerPlayerId, win, curTime);
			// Points and currency go only to the local member, and only when that member is the
			// attacker.
			if (curMemberId == attackerPlayerId)
			{
				_playRules.AddPVPWinPoints(reward.VictoryPoints);
				_playRules.AddCurrencyFromReward(reward, EventSource.ClanWarBattle, true);
			}
			var resultDialogData = new ResultPVPDialog.ResultDialogData();
			resultDialogData.reward = reward;
			resultDialogData.droppedItems = new List<string>();
			resultDialogData.needBrag = true;
			resultDialogData.opponentStats = _lastWarDuelOpponentStats;
			// Closing the dialog reports ResultDialogClosed and then leaves the level through
			// FinalizeDuel.
			ResultPVPDialog.CreateFromClanWar(resultDialogData, () =>
				{
					GameMessenger.Get<MessageGame>().Send(MessageGame.Type.ResultDialogClosed);
					FinalizeDuel();
				});
		}

		private void ReturnDuelConsumables(MissionResult mResult)
		{
			foreach (var consumable in mResult.consumables)
			{
				if (consumable.count > 0)
				{
					// Consuming the negated count puts the items back; for example 2 used grenades
					// are consumed as -2.
					Env.play.rules.gameState.Inventory.ConsumeItem(consumable.id, -consumable.count); 
					Env.gameAnalytics.OnCountableConsumed(CountableItem.fromString(consumable.id));
					GameMessenger.Get<MessageCountableAmountChanged>().Send(consumable.id, Env.play.rules.gameState.Inventory.GetCountableItemCount(consumable.id));
				}
			};
		}

		/// <summary>
		/// Shows the loading screen and waits one frame before announcing LevelFinished.
		/// </summary>
		private void FinalizeDuel()
		{
			LoadingScreen.ShowDefaultLoading();
			new ActionSequence(
				new ActionWait1Frame(),
				new ActionCall(() => { GameMessenger.Get<MessageGame>().Send(MessageGame.Type.LevelFinished); })
								   ).Start();
		}

		/// <summary>
		/// Runs when the local start-fight push finishes; an unsuccessful handler means the cell
		/// was taken, so the flag and wait dialog set in StartFight are undone and a resync is
		/// offered.
		/// </summary>
		public void OnStartFightLocalNotifComplete(HandleAttackerPushAction handler)
		{
			if (!handler.success)
			{
				ShowOutOfSyncErr("This cell is attacked by another player");
				Env.flags.Reset(EnvFlags.GameplayRunning);
				DialogWait.HideModal();
				return;
			}

			// Auto resolving is turned off while the start request is pending and turned back on
			// in the reply on every branch.
			Env.netflow.DisableAutoResolver();
			Env.cgs.SendCmd_startFight(new StartFightCmdParams { clanWarEnd = GetWar().endTime, coord = handler.fightCoord }, (response) =>
					{
						switch (response.errorCode)
						{
							case ClanWarRules.ErrorCode.NO_ERROR:
								// Null trap lists from the server become empty sets so later code
								// can use them without null checks.
								ProcessStartFight(handler.fightCoord, response.opponentStats, response.opponentRoomSetId,
										response.reward, response.enemyTrapsLevels,
										response.activatedTraps == null ? new HashSet<string>() : new HashSet<string>(response.activatedTraps),
										response.deactivatedTraps == null ? new HashSet<string>() : new HashSet<string>(response.deactivatedTraps),
										response.robots);
								break;

							case ClanWarRules.ErrorCode.ATTACK_IS_ON_COOLDOWN:
								// A cooldown reply carries server time, which is applied first so
								// local cooldown checks match the server.
								Env.serverTime.UpdateServerTime(response.serverTime);
								StandardDialog.CreateOK(Strings.GetString("LID_CLANWAR_ERROR"), Strings.GetString("LID_ATTACK_IS_ON_COOLDOWN"), null);
								break;

							case ClanWarRules.ErrorCode.ATTACK_STARTED_BY_ANOTHER_PLAYER:
								ShowOutOfSyncErr(Strings.GetString("LID_ATTACK_STARTED_BY_ANOTHER_PLAYER"));
								break;

							default:
								ShowOutOfSyncErr(response.errorCode.ToString());
								break;
						}

						// Any error clears the gameplay flag, because no mission was started.
						if (response.errorCode != ClanWarRules.ErrorCode.NO_ERROR)
							Env.flags.Reset(EnvFlags.GameplayRunning);

						Env.netflow.EnableAutoResolver();
						DialogWait.HideModal();
					});
		}

		/// <summary>
		/// Entry point for attacking a cell: it shows the wait dialog and queues a local
		/// start-fight push whose completion goes to OnStartFightLocalNotifComplete.
		/// </summary>
		public void StartFight(Coord coord, string attackerPlayerId)
		{
			DialogWait.ShowModal();

			ClanWarsCellData.DefenderInfo defenderInfo = null;
			if (_fieldRules.IsValid(coord))
			{
				var cellData = _fieldRules[coord];
				defenderInfo = cellData.defender;

				// The gameplay flag is set only for cells with a defender, since attacking an
				// empty cell starts no mission.
				if (cellData.hasDefender)
					Env.flags.Set(EnvFlags.GameplayRunning);
			}
			else
			{
				// A coord outside the field gets a blank defender so the push body is still
				// complete.
				defenderInfo = new ClanWarsCellData.DefenderInfo();
			}

			CreateStartFightLocalNotif(coord, attackerPlayerId, defenderInfo, OnStartFightLocalNotifComplete);
		}

		/// <summary>
		/// Does nothing if any argument is null; otherwise it stores the trap levels for the coord,
		/// then turns off each active trap listed in deactivatedTraps.
		/// </summary>
		public void UpdateTrapsState(Coord coord, Dictionary<string, int> trapLvls, HashSet<string> deactivatedTraps)
		{
			if (coord == null || trapLvls == null || deactivatedTraps == null) return;

			var trapsState = Env.clan.rules.state.trapsState;
			trapsState.SetAvailableTraps(coord, trapLvls);

			var clanTraps = trapsState.GetTrapsForCoord(coord);
			foreach (var pair in clanTraps)
				if (pair.Value.active && deactivatedTraps.Contains(pair.Key))
					trapsState.DeactivateTrap(coord, pair.Key);
		}

		/// <summary>
		/// Uses the current member as the current player and syncs the coord's trap state after the
		/// shared start logic.
		/// </summary>
		public StartFightData StartFight(Coord coord, string attackerPlayerId, ClanWarsCellData.DefenderInfo defenderInfo, DateTime now, Dictionary<string, int> enemyTrapLvls, HashSet<string> deactivatedTraps)
		{
			var res = StartFight(coord, _clanRules.GetCurrentMember().player_info.playerId, attackerPlayerId, defenderInfo, now, enemyTrapLvls);

			UpdateTrapsState(coord, enemyTrapLvls, deactivatedTraps);

			return res;
		}

		/// <summary>
		/// Each state change from starting or finishing a fight is followed by a turns check that
		/// may raise noMoreTurnsInWar.
		/// </summary>
		public override StartFightData StartFight(Coord coord, string currentPlayerId, string attackerPlayerId, ClanWarsCellData.DefenderInfo defenderInfo, DateTime now, Dictionary<string, int> defenderTrapsLevels)
		{
			StartFightData res = base.StartFight(coord, currentPlayerId, attackerPlayerId, defenderInfo, now, defenderTrapsLevels);
			CheckWarHasTurns();

			return res;
		}

		public override RewardData FinishFight(string currentPlayerId, string attackerPlayerId, bool win, DateTime now)
		{
			RewardData reward = base.FinishFight(currentPlayerId, attackerPlayerId, win, now);
			CheckWarHasTurns();

			return reward;
		}

		/// <summary>
		/// Fires noMoreTurnsInWar only while in a clan and while the war is running, when
		/// HasAnyTurns finds every non-empty cell won.
		/// </summary>
		private void CheckWarHasTurns()
		{
			if (Env.clan.rules.IsInClan() && !IsWarFinished(Env.serverTime.UtcNow) && !HasAnyTurns())
				LangUtils.InvokeEvent(noMoreTurnsInWar);
		}

		// create fake ClanWarStartFight push so we can use the common machinery for it
		private void CreateStartFightLocalNotif(Coord coord, string attackerPlayerId, ClanWarsCellData.DefenderInfo defenderInfo,
				Action<HandleAttackerPushAction> onComplete)
		{
			// Both the body and the packet are stamped with the current server time.
			ServerPushPacket push = new ServerPushPacket();
			ClanWarStartFightBody body = new ClanWarStartFightBody();
			body.attackerId = attackerPlayerId;
			body.coord = coord;
			body.defender = defenderInfo;
			body.startTime = Env.serverTime.UtcNow;

			push.subject = "ClanWars_startFight_Push";
			push.body = JSONCodec.Encode(body, false);
			push.sendTime = Env.serverTime.UtcNow;

			CreatePushHandler(push, onComplete);
		}

		// called when local notification is received, when user started a fight
		private void ProcessStartFight(Coord coord, OpponentStatsPVP stats, string baseRoomSet, RewardData reward,
				Dictionary<string, int> enemyTrapsLevels, HashSet<string> activatedTraps, HashSet<string> deactivatedTraps,
				Dictionary<string, int> robots)
		{
			// Records the coord, the enemy traps and the bridge count for this fight before either
			// branch runs.
			Calculator.SetClanWarMyLastFightCoord(coord);
			Calculator.SetClanWarMyLastFightOppTraps(enemyTrapsLevels, activatedTraps.ToList());
			Calculator.SetClanWarMyLastFightCellBridges(GetCellBridgesCount(coord));

			// 1) attacked empty cell
			if (stats == null)
			{
				// A null opponent means an empty cell: the reward is added at once and a result
				// dialog is shown, with no mission and no notification pause.
				Env.gameAnalytics.AW__WAR_MOVE(true);

				_playRules.AddCurrencyFromReward(reward, EventSource.ClanWarBattle, true);

				var resultDialogData = new ResultPVPDialog.ResultDialogData();
				resultDialogData.reward = reward;
				resultDialogData.droppedItems = new List<string>();
				resultDialogData.attackedEmptyCell = true;
				ResultPVPDialog.CreateFromClanWar(resultDialogData, null);
				return;
			}

			// Notifications stay paused during the duel and are resumed in the FinishFight reply.
			Env.helpShift.PauseDisplayNotifications();

			if (stats.opponentSkin == null)
			{
				// A missing opponent skin falls back to the default body skin from reference data.
				stats.opponentSkin = Env.play.reference.GetString("default_player_body_skin_id");
			}

			var baseData = new BaseDescriptorPVP(baseRoomSet, stats.baseData.power, stats.baseData.ai_level,
					stats.baseData.sentry_gun_level, stats.baseData.player_health, stats.baseData.tier);

			// Writes the opponent's name, power, tier and drone power into the defender of the
			// attacked cell; a missing drone counts as 0 power.
			var defender = _fieldRules[coord].defender;
			defender.nickName = stats.name;
			defender.power = baseData.power;
			defender.tier = baseData.Tier;
			defender.dronePower = stats.supportDrone != null ? _playRules.reference.GetSupportDronePower(stats.supportDrone) : 0L;

			UpdateTrapsState(coord, enemyTrapsLevels, deactivatedTraps);

			PrototypeGame.Mission = MissionDescriptor.CreateClanWarsDuel(baseData, stats.opponentSkin,
					stats.sniperPower, stats.assaultPower, stats.supportDrone, stats.equippedSupportDroneWeapons,
					enemyTrapsLevels, activatedTraps, deactivatedTraps, stats.clan_lvl, stats.personal_contrib_lvl);

			PrototypeGame.Mission.SetRobotsData(robots);
			Env.staticData.OpponentName = stats.name;

			Env.gameAnalytics.PROG__MISSION_STARTED__PVP(stats.victoryPoints);

			ScreensManager.StartFrom<ClansScreen>();
			PrototypeGame.Start();

			Env.gameAnalytics.AW__WAR_MOVE(false);

			// Kept for ProcessFinishFight, which passes these stats to the result dialog.
			_lastWarDuelOpponentStats = stats;
		}

		private void OnPushHandlerFailed(SuccessableAction action)
		{
			HandleAttackerPushAction handler = action as HandleAttackerPushAction;
			SyncClanWar();
		}

		public void OutOfSync()
		{
			SyncClanWar();
		}

		/// <summary>
		/// Drops all pending push handlers, since they may be out of date, and keeps the wait
		/// dialog up until the clan war sync completes.
		/// </summary>
		private void SyncClanWar()
		{
			_pushesQueue.Clear();
			DialogWait.ShowModal();
			Env.clan.SyncClan(Services.ClanService.SyncState.CLAN_WAR, () => DialogWait.HideModal());
		}

		/// <summary>
		/// Every handler reports its start and failure here; onComplete is wired only for local
		/// start-fight pushes, and server pushes pass null.
		/// </summary>
		private void CreatePushHandler(ServerPushPacket push, Action<HandleAttackerPushAction> onComplete)
		{
			HandleAttackerPushAction handler = new HandleAttackerPushAction(push);
			handler.OnStart += OnPushHandlerStarted;
			handler.failed += OnPushHandlerFailed;
			if (onComplete != null)
				handler.OnFinish += (action) => onComplete(handler);
			_pushesQueue.Add(handler);
		}

		/// <summary>
		/// Server pushes are ignored while the clan does not accept pushes.
		/// </summary>
		private void OnPushReceived(ServerPushPacket push)
		{
			if (!Env.clan.pushesAccepted)
				return;

			CreatePushHandler(push, null);
		}

		/// <summary>
		/// The OK button starts a full clan war resync.
		/// </summary>
		private void ShowOutOfSyncErr(string msg)
		{
			StandardDialog.CreateOK(Strings.GetString("LID_CLANWAR_ERROR"), msg, SyncClanWar);
		}

		/// <summary>
		/// A new war state replaces the local view: timers are rebuilt only for a running war,
		/// pending pushes are dropped, the turns check runs again and the bridges cache is
		/// invalidated.
		/// </summary>
		private void OnStateUpdated()
		{
			ClearAllTimers();
			if (_clanRules.IsInClan() && !IsWarFinished(Env.serverTime.UtcNow))
				InitUpdateTimers();
			_pushesQueue.Clear();
			CheckWarHasTurns();
			ResetBridgesCache();
		}

		/// <summary>
		/// Starts a timer for each Fight cell that has an unfinished fight; returning false visits
		/// every cell.
		/// </summary>
		private void InitUpdateTimers()
		{
			_fieldRules.cellDataWalker.GoThroughAll(cell =>
					{
						if (cell.status == CellStatus.Fight)
						{
							Coord coord = cell.ToCoord();
							ClanWarsFight fight = GetActiveFightByCoord(coord);

							if (fight != null)
								CreateTimerForFight(fight);
						}
						return false;
					});
		}

		private void CreateTimerForFight(ClanWarsFight fight)
		{
			// The timer fires at the fight's computed end time and checks that coord again.
			WaitForServerTimeAction waitAction = new WaitForServerTimeAction(GetFightEndTime(fight.startTime), () => OnUpdateTimerFire(fight.coord));
			waitAction.OnTerminate += (action) => { };
			waitAction.Start();
			_updateTimers.Add(fight.coord, waitAction);
		}

		/// <summary>
		/// Starts a timer when a defended cell enters Fight, stops and removes that cell's timer
		/// when it becomes Win or Lose, and for any defended cell drops the bridges cache and
		/// announces the defender update.
		/// </summary>
		private void OnCellUpdated(ClanWarsCellData cell)
		{
			if (cell.status == CellStatus.Fight && cell.hasDefender)
			{
				Coord coord = cell.ToCoord();
				ClanWarsFight fight = GetActiveFightByCoord(coord);
				if (fight != null)
					CreateTimerForFight(fight);
			}

			if (cell.hasDefender)
			{
				if (cell.status == CellStatus.Lose || cell.status == CellStatus.Win)
				{
					Coord coord = cell.ToCoord();
					WaitForServerTimeAction timer;
					_updateTimers.TryGetValue(coord, out timer);
					if (timer != null)
					{
						timer.Terminate();
						_updateTimers.Remove(coord);
					}
				}
			}
			if (cell.hasDefender)
			{
				ResetBridgesCache();
				GameMessenger.Get<ClanWarDefenderUpdatedMessage>().Send(cell.defender.playerId, cell.ToCoord());
			}
		}

		private void OnPushHandlerStarted(GameAction action)
		{
			HandleAttackerPushAction handler = action as HandleAttackerPushAction;

			if (handler != null)
			{
				if (!handler.shouldBeExecuted)
				{
					handler.Done();
					return;
				}

				LangUtils.InvokeEvent(pushReceived, handler);
			}
		}

		private void ClearAllTimers()
		{
			foreach (KeyValuePair<Coord, WaitForServerTimeAction> timer in _updateTimers)
			{
				timer.Value.Terminate();
			}

			_updateTimers.Clear();
		}

		/// <summary>
		/// Stops every timer, not only the one that fired; if the war is still on and the cell is
		/// still in Fight, it requests a clan war update.
		/// </summary>
		private void OnUpdateTimerFire(Coord coord)
		{
			ClearAllTimers();
			if (IsWarFinished(Env.serverTime.UtcNow))
				return;

			if (_fieldRules[coord].status == CellStatus.Fight)
				Env.clan.UpdateClanWar(() => { }, true);
		}

		/// <summary>
		/// The season reference is looked up before the mail call so the reply can use it; the
		/// reward, reward dialog and player reinit happen only if it exists.
		/// </summary>
		public void ClanWarsSeasonFinished(string eventId, long place, string mailID)
		{
			ClanWarSeasonRef refSeason = _playRules.reference.Find<ClanWarSeasonRef>(eventId);

			Env.mail.MarkMailAsReadCGS(mailID, () =>
					{
						Env.mail.ValidateRemovedMail(mailID);

						if (refSeason != null)
						{
							ClanWarSeasonRewardRef refReward = GetClanWarsRewardForPlace(eventId, place, Env.serverTime.UtcNow);
							// A reward is queued only if one is defined for this place at the
							// current server time, while the reward dialog is tried either way.
							if (refReward != null)
								Env.play.AddClanWarsSeasonRewardToList(refReward.id, place, eventId);
							Env.play.TryToShowClanWarsRewardDialog();

							Env.player.Restart();
							Env.player.Init(_playRules.reference, _playRules.gameState);
						}
					});
		}

        /// <summary>
        /// Lists each defender's cells; only defenders that hold more than one cell get an entry,
        /// holding bridge indices for their cells whose status is neither None nor Available.
        /// </summary>
        private void UpdateBridgesMap()
        {
            if (_bridgesMap == null)
                _bridgesMap = new Dictionary<string, Dictionary<Coord, int>>();

            _bridgesMap.Clear();
            Dictionary<string, List<Coord>> coordMap = new Dictionary<string, List<Coord>>();
            HashSet<string> allDefenders = new HashSet<string>();
            HashSet<string> bridgedDefenders = new HashSet<string>();

            _fieldRules.cellDataWalker.GoThroughAll(c =>
            {
                if (c.hasDefender)
                {
                    string defender = c.defender.playerId;
                    Coord coord = c.ToCoord();

                    List<Coord> coords = null;
                    if (!coordMap.TryGetValue(defender, out coords))
                    {
                        coords = new List<Coord>();
                        coordMap.Add(defender, coords);
                    }

                    if (c.status != CellStatus.None && c.status != CellStatus.Available)
                        coords.Add(coord);

                    // HashSet.Add returns false on a repeat, which marks a defender seen in a
                    // second cell.
                    if (!allDefenders.Add(defender))
                        bridgedDefenders.Add(defender);
                }
                return false;
            });

            foreach (string bridgedDefender in bridgedDefenders)
            {
                List<Coord> coords = coordMap[bridgedDefender];
                Dictionary<Coord, int> bridgeInRowMap = new Dictionary<Coord, int>();
                // Each pass removes the cells that got bridges; if a pass finds none, the first
                // remaining cell is dropped, so the loop always ends once one or no cells are
                // left.
                do
                {
                    Dictionary<Coord, int> bridgeMap = ClanMapUtils.CalculateBridges(coords, _fieldRules.cellDataWalker);
                    foreach (Coord bItem in bridgeMap.Keys)
                        coords.Remove(bItem);

                    // Example: for cells [A, B, C], if a pass returns A and B they are recorded
                    // and removed, leaving [C], and the loop stops.
                    if (bridgeMap.Count == 0 && coords.Count > 0)
                        coords.RemoveAt(0);
                    else
                    {
                        foreach (KeyValuePair<Coord, int> kvp in bridgeMap)
                            bridgeInRowMap.Add(kvp.Key, kvp.Value);
                    }
                } while (coords.Count > 1);
                _bridgesMap.Add(bridgedDefender, bridgeInRowMap);
            }
        }

        /// <summary>
        /// Clearing the cache makes the next lookup rebuild it from the current field.
        /// </summary>
        public void ResetBridgesCache()
        {
            _bridgesMap = null;
        }

        /// <summary>
        /// Returns null for a defender with no entry, which means a defender with a single cell or
        /// no cell at all.
        /// </summary>
        public Dictionary<Coord, int> GetBridgesMapForDefender(string defenderId)
        {
            if (_bridgesMap == null)
                UpdateBridgesMap();

            Dictionary<Coord, int> bridges = null;
            if (_bridgesMap.TryGetValue(defenderId, out bridges))
                return bridges;

            return null;
        }

        /// <summary>
        /// True when the cell has a status other than None or Available, has a defender, and that
        /// defender has an entry in the bridges map, even an empty one.
        /// </summary>
        public bool DoesCellHasBridge(Coord coord)
        {
            ClanWarsCellData cell = _fieldRules[coord];
            if (cell.status == CellStatus.None || cell.status == CellStatus.Available)
                return false;

            string defender = cell.defender.playerId;
            if (string.IsNullOrEmpty(defender))
                return false;

            Dictionary<Coord, int> bridges = GetBridgesMapForDefender(defender);
            if (bridges == null)
                return false;

            return true;
        }

        /// <summary>
        /// Returns -1 for None or Available cells, for cells with no defender or bridges, when the
        /// coord is not in the map, or when its stored index is -1.
        /// </summary>
        public int GetActiveBridgeIndex(Coord coord)
        {
            ClanWarsCellData cell = _fieldRules[coord];
            if (cell.status == CellStatus.None || cell.status == CellStatus.Available)
                return -1;

            string defender = cell.defender.playerId;
            if (string.IsNullOrEmpty(defender))
                return -1;

            Dictionary<Coord, int> bridges = GetBridgesMapForDefender(defender);
            if (bridges == null || bridges.Count == 0)
                return -1;

            int bridgeIndex;
            if (!bridges.TryGetValue(coord, out bridgeIndex) || bridgeIndex == -1)
                return -1;

            return bridgeIndex;
        }

        /// <summary>
        /// Moves the walker's shared current coord, then counts neighbouring cells held by the same
        /// defender.
        /// </summary>
        public int GetCellBridgesCount(Coord coord)
        {
            _fieldRules.cellDataWalker.SetCurrentCoord(coord);
            var currentCellDef = _fieldRules.cellDataWalker.currentCell.defender;
            var easterNeighbours = _fieldRules.cellDataWalker.GetFilteredNeighbours(
                    cell => cell.defender.playerId == currentCellDef.playerId);

            return easterNeighbours.Count;
        }

        /// <summary>
        /// Counts the cells held by each defender and adds up (count - 1); for example, defender X
        /// in 3 cells and Y in 1 gives 2 + 0 = 2.
        /// </summary>
        public int GetOpponentUsedBridgesCount()
        {
            Dictionary<string, int> frequencyMap = new Dictionary<string, int>();

            _fieldRules.cellDataWalker.GoThroughAll(c =>
                    {
                        if (c.hasDefender)
                        {
                            string defender = c.defender.playerId;

                            int freq = 0;
                            if (frequencyMap.TryGetValue(defender, out freq))
                            {
                                frequencyMap[defender] = freq + 1;
                            }
                            else
                            {
                                frequencyMap.Add(defender, 1);
                            }
                        }
                        return false;
                    });

            int bridges = 0;
            foreach (var pair in frequencyMap)
                bridges += (pair.Value - 1);

            return bridges;
        }

        /// <summary>
        /// Stores a copy of the page sorted newest first; null data leaves the cache as it is, and
        /// leaving the clan wipes every page.
        /// </summary>
        private void SetClanWarBattleLog(List<ClanWarBattleLogEntry> data, int page)
        {
            if (_clanRules.IsInClan())
            {
                if (data != null)
                {
                    _clanWarBattleLog[page] = new List<ClanWarBattleLogEntry>(data);
                    _clanWarBattleLog[page].Sort((ClanWarBattleLogEntry m1, ClanWarBattleLogEntry m2) =>
                            {
                                return m2.timestamp.CompareTo(m1.timestamp);
                            });
                }
            }
            else
            {
                _clanWarBattleLog.Clear();
            }
        }

        public void ClearClanWarBattleLog()
        {
            _clanWarBattleLog.Clear();
        }

        /// <summary>
        /// A cached page is returned at once with the caller's maxPage; otherwise the page is
        /// requested with a page size from reference data, 20 if unset.
        /// </summary>
        public void GetClanWarBattleLog(int page, long maxPage, Action<List<ClanWarBattleLogEntry>, bool, long> onLogReceived)
        {
            // get from cache
            if (_clanWarBattleLog.ContainsKey(page))
            {
                LangUtils.InvokeEvent(onLogReceived, _clanWarBattleLog[page], true, maxPage);
                return;
            }
            else
            {
                int pageSize = _reference.GetIntOrDefault("clan_war_log_page_size", 20);
                Env.cgs.SendCmd_getClanWarBatlleLog(new Cmd_getClanWarBatlleLog.Request.Parameters { index = page, size = pageSize }, (response) =>
                        {
                            switch (response.status)
                            {
                                case Cmd_getClanWarBatlleLog.Status.NOT_IN_CLAN:
                                    // Not being in the clan yields an empty failed result, plus a
                                    // warning whose OK button refreshes the clan status behind a
                                    // wait dialog.
                                    Action onOkAction = () => { DialogWait.ShowModal(); Env.clan.ForceUpdateStatus(() => DialogWait.HideModal(), () => DialogWait.HideModal()); };
                                    LangUtils.InvokeEvent(onLogReceived, new List<ClanWarBattleLogEntry>(), false, maxPage);
                                    ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_HAVE_NO_CLAN_ALREADY, onOkAction);
                                    break;

                                default:
                                    if (response.entries != null && response.entries.Count > 0)
                                    {
                                        // check clan name
                                        UpdateDataForClanWarBattleLogs(response.entries, page, maxPage, response.maxSize, pageSize, onLogReceived);
                                    }
                                    else
                                    {
                                        // An empty reply counts as success with no entries.
                                        LangUtils.InvokeEvent(onLogReceived, new List<ClanWarBattleLogEntry>(), true, maxPage);
                                    }
                                    break;
                            }
                        });
            }
        }

        private void UpdateDataForClanWarBattleLogs(List<ClanWarBattleLogEntry> entries, int page, long maxPage, long maxSize, int pageSize,
                                                    Action<List<ClanWarBattleLogEntry>, bool, long> onLogReceived)
        {
            // clan attributes are not stored on cgs side, so they are fetched from telbeto
            bool needSyncClanWarBattleLog = Env.play.reference.GetBoolOrDefault("need_sync_data_for_clan_war_battle_log", true);

            // When syncing is off, the callback fires here with the raw entries and the lookup
            // below is skipped.
            if (!needSyncClanWarBattleLog)
            {
                // Without the lookup the raw entries are cached and returned right away.
                SetClanWarBattleLog(entries, page);

                long pages = 0;
                if (entries.Count > 0)
                {
                    // Rounds up the page count: maxSize 45 with pageSize 20 gives 2, and the
                    // remainder 5 makes it 3.
                    pages = maxSize / pageSize;
                    if (maxSize % pageSize > 0)
                        pages++;
                }

                LangUtils.InvokeEvent(onLogReceived, _clanWarBattleLog[page], true, pages);
                return;
            }

            // create helper map
            Dictionary<string, List<int>> clanIdMap = new Dictionary<string, List<int>>();

            // Maps each enemy clan id to the indices of its entries; entries without an id are not
            // looked up but are kept later.
            for (int i = 0; i < entries.Count; ++i)
            {
                var item = entries[i];

                if (string.IsNullOrEmpty(item.enemyClanId))
                    continue;

                if (!clanIdMap.ContainsKey(item.enemyClanId))
                    clanIdMap.Add(item.enemyClanId, new List<int>());

                clanIdMap[item.enemyClanId].Add(i);
            }

            if (clanIdMap.Count > 0)
            {
                // Resolved entries are collected first and the rest are appended, but
                // SetClanWarBattleLog sorts by timestamp, so the final order is by time.
                var onGetGroupsAttributesByIds = new Action<Dictionary<string, GroupAttributes>>(clanInfo =>
                        {
                            List<ClanWarBattleLogEntry> updatedData = new List<ClanWarBattleLogEntry>();
                            List<int> updatedDataIndices = new List<int>();

                            foreach (KeyValuePair<string, GroupAttributes> kvp in clanInfo)
                            {
                                string clanId = kvp.Key;
                                GroupAttributes attributes = kvp.Value;

                                if (attributes.group != null && !string.IsNullOrEmpty(attributes.group.groupName) && clanIdMap.ContainsKey(clanId))
                                {
                                    string name = attributes.group.groupName;

                                    long creationTime = 0;
                                    var creationTimeAttribute = attributes.attributes.Find(a => a.name == "creation_time");
                                    if (creationTimeAttribute != null)
                                    {
                                        // A missing or unparsable creation time leaves 0.
                                        long.TryParse((string)(creationTimeAttribute).value, out creationTime);
                                    }

                                    foreach (int idx in clanIdMap[clanId])
                                    {
                                        entries[idx].enemyClan = name;
                                        entries[idx].enemyClanCreationTime = creationTime;

                                        updatedData.Add(entries[idx]);
                                        updatedDataIndices.Add(idx);
                                    }
                                }
                            }

                            // add currently invalid data without clan name
                            for (int i = 0; i < entries.Count; ++i)
                            {
                                if (!updatedDataIndices.Contains(i))
                                    updatedData.Add(entries[i]);
                            }

                            SetClanWarBattleLog(updatedData, page);

                            long pages = 0;
                            if (entries.Count > 0)
                            {
                                pages = maxSize / pageSize;
                                if (maxSize % pageSize > 0)
                                    pages++;
                            }

                            LangUtils.InvokeEvent(onLogReceived, _clanWarBattleLog[page], true, pages);
                        });

                List<string> clanAttributes = new List<string> { "creation_time" };
                List<string> clanIds = clanIdMap.Keys.ToList();
                GetGroupsByIds(clanIds, clanAttributes, onGetGroupsAttributesByIds);
            }
            else
            {
                // cgs returns empty list at maxSize
                LangUtils.InvokeEvent(onLogReceived, new List<ClanWarBattleLogEntry>(), true, maxPage);
            }
        }

        /// <summary>
        /// Fetches group attributes for the ids and always ends by calling the callback, with an
        /// empty map on empty input, on other failures or on a null payload.
        /// </summary>
        private void GetGroupsByIds(List<string> clanIds, List<string> clanAttributes, Action<Dictionary<string, GroupAttributes>> onGetGroupsAttributesByIds)
        {
            if (clanIds == null || clanIds.Count == 0)
            {
                LangUtils.InvokeEvent(onGetGroupsAttributesByIds, new Dictionary<string, GroupAttributes>());
                return;
            }

            Telbeto.Instance.GetGroupsAttributesById(
                                        clanIds,
                                        clanAttributes,
                                        (r) =>
                                        {
                                            if (r.failed)
                                            {
                                                // invalid Ids crash batch fetch, so check it
                                                if (r.response.description.StartsWith("invalid ObjectId ["))
                                                {
                                                    // Cuts out the text between the 18-character prefix
                                                    // and the last character, so "invalid ObjectId
                                                    // [abc]" gives "abc"; that id is removed and the
                                                    // request repeats, one id fewer each time.
                                                    string invalidId = r.response.description.Substring(18, r.response.description.Length - 19);
                                                    clanIds.Remove(invalidId);
                                                    GetGroupsByIds(clanIds, clanAttributes, onGetGroupsAttributesByIds);
                                                }
                                                else
                                                {
                                                    LangUtils.InvokeEvent(onGetGroupsAttributesByIds, new Dictionary<string, GroupAttributes>());
                                                }
                                            }
                                            else if (r.response.groupsAndAttributes != null)
                                            {
                                                Dictionary<string, GroupAttributes> clansInfo = new Dictionary<string, GroupAttributes>();
                                                // Keeps only requested ids found in the reply; ids
                                                // the server did not return are left out.
                                                for (int i = 0; i < clanIds.Count; ++i)
                                                {
                                                    var attr = r.response.groupsAndAttributes.Find(ga => ga.group.groupId == clanIds[i]);
                                                    if (attr != null)
                                                        clansInfo.Add(clanIds[i], attr);
                                                }
                                                LangUtils.InvokeEvent(onGetGroupsAttributesByIds, clansInfo);
                                            }
                                            else
                                            {
                                                GetGroupsByIds(new List<string>(), clanAttributes, onGetGroupsAttributesByIds);
                                            }
                                        }, 10f);
        }
	}
}
