/*
 * Runs the server-side rules of one clan's war against an enemy base. StartWar clears the war
 * state, puts enemy defenders and their ranks on the field cells, spreads part of the enemy's
 * trophies over those cells and opens the entrances. Each fight is checked with
 * GetStartFightErrorCode or GetFinishFightErrorCode, opened with StartFight and closed with
 * FinishFight. Both route the cell change through the field rules and record the fight in the
 * attacker's log in ClanState. Cells that turn to Win during those calls are gathered in
 * trophyCells and paid out by CollectTrophies. Season time slots from the reference decide when a
 * war may start and when it ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// All war data lives in the ClanState of _clanRules; the only state this object keeps itself
	/// is trophyCells, which is filled and emptied within single StartFight or FinishFight calls.
	/// </summary>
	public class ClanWarRules
	{
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Clan.WarRules");
			}
		}

		/// <summary>
		/// UNKNOWN is the zero member, so a default or uninitialised ErrorCode reads as UNKNOWN
		/// rather than NO_ERROR.
		/// </summary>
		public enum ErrorCode
		{
			UNKNOWN,
			NO_ERROR,
			NOT_IN_CLAN,
			INVALID_ACCESS_LEVEL,
			ALREADY_EQUIPPED,
			ATTACK_STARTED_BY_ANOTHER_PLAYER,
			WAR_ENDED,
			FIGHT_NOT_FOUND,
			INVALID_MAP,
			INVALID_MEMBER_FOUND,
			INVALID_DEFENDERS_SETUP,
			NOT_DEFENDED_CELLS_FOUND,
			TOO_MANY_BRIDGES,
			UNASSIGNED_DEFENDER,
			UNLINKED_CELL_DETECTED,
			BASE_LOCKED,
			SHOULD_ASSIGN_MORE_MEMBERS,
			ATTACK_IS_ON_COOLDOWN,
			FIGHT_ALREADY_ENDED,
		}
		
		protected readonly ClanRules                _clanRules;
		protected readonly ClanWarsFieldRules       _fieldRules;
		/// <summary>
		/// Holds cells whose status became Win while OnCellUpdated was subscribed to cellUpdated
		/// during Attack, Win or Lose. CollectTrophies pays them out and always clears the list,
		/// and StartFight clears it first.
		/// </summary>
		private readonly List<ClanWarsCellData>    trophyCells = new List<ClanWarsCellData>();
		protected readonly PlayRules                _playRules;
		protected readonly ClanWarsDefenderRules    _defenderRules;
		protected IReference                        _reference { get { return _playRules.reference; } }

		public ClanWarRules(PlayRules playRules, ClanRules clanRules, ClanWarsFieldRules fieldRules, ClanWarsDefenderRules defenderRules)
		{
			_clanRules = clanRules;
			_playRules = playRules;
			_defenderRules = defenderRules;
			_fieldRules = fieldRules;
		}

		public ClanWarsFieldRules GetFieldRules()
		{
			return _fieldRules;
		}

		public ClanWarsDefenderRules GetDefenderRules()
		{
			return _defenderRules;
		}

		public ClanState GetState()
		{
			return _clanRules.GetClanState();
		}

		public ClanWarState GetWar()
		{
			return GetState().war;
		}

		public virtual void Init(DateTime now)
		{
		}

		/// <summary>
		/// Replaces every war object with a fresh one, so the previous war's fights log, cell data,
		/// stats and traps are dropped rather than merged. The traps state gets empty trap and
		/// skip-count dictionaries.
		/// </summary>
		public void SetDefaultValuesForNewWar()
		{
			_clanRules.GetClanState().war = new ClanWarState();
			_clanRules.GetClanState().warStats = new ClanWarEnemyStats();
			_clanRules.GetClanState().warCellData = new CellDataMatrixModel();
			_clanRules.GetClanState().warFightsLog = new Dictionary<string, ClanWarsFightsLog>();

			_clanRules.GetClanState().trapsState = new ClanWarTrapsState();
			_clanRules.GetClanState().trapsState.SetTraps(new Dictionary<string, ClanWarTrapsState.TrapsDict>());
			_clanRules.GetClanState().trapsState.SetDeactivationSkippedCount(new Dictionary<string, int>());
		}

		/// <summary>
		/// Expects an active time slot at now, because the war end time is read from that slot's
		/// finish time. The slot is looked up before the reset.
		/// </summary>
		public void StartWar(string enemyBaseFieldId, Dictionary<string, string> enemyBaseDefendersSetup, Dictionary<string, ClanMemberState.Rank> enemyRanks, long enemyTrophies, long enemyClanCreationTime, long enemyClanPlayedCW, long enemyClanXP, DateTime now)
		{
			var timeSlot = GetCurrentActiveTimeSlot(now);
			
			// The reset must come before any write through GetWar(), since it replaces the war
			// object those writes go to.
			SetDefaultValuesForNewWar();

			GetWar().endTime = GetTimeOfWarEnding(timeSlot, now);
			GetWar().seasonBoard = GetState().seasonBoard;
			GetWar().clanWarFieldId = enemyBaseFieldId;
			GetWar().clanWarSeasonName = _clanRules.GetClanState().seasonRef;

			ClanWarEnemyStats clanWarEnemyStats = new ClanWarEnemyStats();
			clanWarEnemyStats.enemyClanCreationTime = enemyClanCreationTime;
			clanWarEnemyStats.enemyClanPlayedCW = enemyClanPlayedCW;
			clanWarEnemyStats.enemyClanXP = enemyClanXP;
			_clanRules.GetClanState().warStats = clanWarEnemyStats;
			_clanRules.GetClanState().playedCW++;

			// Counts, per defender, the cells beyond the first: the first cell stores 0 and each
			// further cell adds 1, so a defender holding three cells ends at 2. SetupTrophies uses
			// this value as a weight-list index and, plus one, as a multiplier.
			Dictionary<string, int> weightIndex = new Dictionary<string, int>();
			_fieldRules.cellDataWalker.GoThroughAll(cell =>
			{
					// enemyRanks must hold every defender id placed on the field, or the
					// dictionary indexer throws KeyNotFoundException.
					cell.defender.playerId = ClanMapUtils.GetDefender(enemyBaseDefendersSetup, CellUtils.ToCoord(cell));
					cell.defender.rank = enemyRanks[cell.defender.playerId];

					if (!weightIndex.ContainsKey(cell.defender.playerId))
					{
						weightIndex.Add(cell.defender.playerId, 0);
					}
					else
					{
						weightIndex[cell.defender.playerId]++;
					}
					return false;
			});

			// Must run after weightIndex is complete and after clanWarSeasonName is set above,
			// since it reads both.
			SetupTrophies(enemyRanks, enemyTrophies, weightIndex);
			
			_fieldRules.OpenEntrances();
		}

		/// <summary>
		/// Only flags the war as Ended; cells, fights and traps are left as they are.
		/// </summary>
		public void FinishWar()
		{
			GetWar().status = ClanWarStatus.Ended;
		}

		/// <summary>
		/// Checks run in order and the first failure is returned. A warEndTime that differs from
		/// the stored end time, for example one carried over from an earlier war, yields WAR_ENDED
		/// before the cell or cooldown is checked.
		/// </summary>
		public ErrorCode GetStartFightErrorCode(Coord coord, string attackerPlayerId, DateTime warEndTime, DateTime now)
		{
			if (!IsCurrentWarEndTime(warEndTime) || IsWarFinished(now))
			{
				return ErrorCode.WAR_ENDED;
			}
			if (!CoordCanBeAttacked(coord))
			{
				return ErrorCode.ATTACK_STARTED_BY_ANOTHER_PLAYER;
			}
			if (!PlayerCanAttack(attackerPlayerId, now))
			{
				return ErrorCode.ATTACK_IS_ON_COOLDOWN;
			}
			return ErrorCode.NO_ERROR;
		}

		/// <summary>
		/// A fight counts as ended once it is flagged finished or now is past GetFightEndTime, even
		/// if the flag was never set.
		/// </summary>
		public ErrorCode GetFinishFightErrorCode(ClanWarsFight fight, DateTime warEndTime, DateTime now)
		{
			if (!IsCurrentWarEndTime(warEndTime) || IsWarFinished(now))
			{
				return ErrorCode.WAR_ENDED;
			}
			if (fight == null)
			{
				return ErrorCode.FIGHT_NOT_FOUND;
			}
			if (fight.finished || now > GetFightEndTime(fight.startTime))
			{
				return ErrorCode.FIGHT_ALREADY_ENDED;
			}
			return ErrorCode.NO_ERROR;
		}

		/// <summary>
		/// Reads the global Env.play reference rather than _reference. A win defaults to 2 points
		/// and a loss to 0.
		/// </summary>
		public int GetClanWarsDuelVictoryPointsCount(bool win)
		{
			int vpCount = win ? RefUtils.GetIntOrDefault(Env.play.reference, "vp_win_clan_wars", 2) : RefUtils.GetIntOrDefault(Env.play.reference, "vp_lose_clan_wars", 0);
			return vpCount;
		}

		private void OnCellUpdated(ClanWarsCellData cell)
		{
			if (cell.status == CellStatus.Win)
			{
				trophyCells.Add(cell);
			}
		}

		/// <summary>
		/// When the current player is not the attacker, the gathered cells are dropped and an empty
		/// reward without the Win flag is returned. Without a season ref, each trophy is worth 10
		/// currency.
		/// </summary>
		public RewardData CollectTrophies(Coord coord, string currentPlayerId, string attackerPlayerId)
		{
			if (currentPlayerId != attackerPlayerId)
			{
				trophyCells.Clear();
				return new RewardData();
			}

			string clanWarSeasonName = _clanRules.GetClanState().war.clanWarSeasonName;
			ClanWarSeasonRef clanWarSeasonRef = _reference.Find<ClanWarSeasonRef>(clanWarSeasonName);
			float currencyPerTrophy = clanWarSeasonRef == null ? 10f : clanWarSeasonRef.currencyRewardCoeffA;
			
			var totalTrophiesReward = 0;
			var totalCurrencyReward = 0;

			// If the attacked cell has no defender, isDefeated stays true. Otherwise it turns
			// false when any other cell of the same defender is not yet Win.
			var attackedDefender = GetFieldRules()[coord];
			var isDefeated = true;
			if (attackedDefender.hasDefender)
			{
				_fieldRules.cellDataWalker.GoThroughAll(cell =>
					{
						if (cell.hasDefender && cell.status != CellStatus.Win && cell.defender.playerId == attackedDefender.defender.playerId)
						{
							isDefeated = false;
							return true;
						}
						return false;
					});
			}

			// While the defender still holds unbeaten cells, a fixed amount is paid and the
			// attacked cell is taken out of trophyCells, so its trophies are not counted. With 10
			// per trophy, 50 initial enemy trophies and Z 3, the payment is (int)(500 + 3) = 503.
			if (!isDefeated)
			{
				totalCurrencyReward += (int)(currencyPerTrophy * GetState().currentEnemyInitialTrophies + GetZCoefficient(clanWarSeasonRef, attackedDefender.hasDefender ? (ClanMemberState.Rank?)attackedDefender.defender.rank : null));
				trophyCells.Remove(attackedDefender);
			}

			// Currency here is added per cell, not per trophy: two cells with Z values 2 and 4 at
			// 10 per trophy give 20 + 40 = 60.
			foreach (var cell in trophyCells)
			{
				int trophiesCount = cell.trophiesCount;
				totalTrophiesReward += trophiesCount;
				totalCurrencyReward += (int)(currencyPerTrophy * GetZCoefficient(clanWarSeasonRef, cell.hasDefender ? (ClanMemberState.Rank?)cell.defender.rank : null));
			}
			trophyCells.Clear();

			var rewardData = new RewardData();
			rewardData.Trophies = totalTrophiesReward;
			rewardData.currencies = new List<CurrencyAmount>(1);
			rewardData.currencies.Add(new CurrencyAmount { amount = totalCurrencyReward, currencyId = _playRules.GetCurrencyRules().GetFCCurrency().id });
			// Win is set on every reward built on this path; callers may overwrite it.
			rewardData.Win = true;

			return rewardData;
		}

		/// <summary>
		/// Refreshes the available traps at the coord from the defender's levels, then rolls each
		/// one. When at least one fires, it either deactivates one of the fired traps or records a
		/// skipped deactivation, depending on GetTrapToDeactivate.
		/// </summary>
		protected virtual List<string> ProcessTraps(Coord coord, Dictionary<string, int> defenderTrapsLevels)
		{
			List<string> activatedTraps = null;

			_clanRules.GetClanState().trapsState.SetAvailableTraps(coord, defenderTrapsLevels);
			var trapsDict = _clanRules.GetClanState().trapsState.GetTrapsForCoord(coord);
			activatedTraps = ActivateTraps(defenderTrapsLevels, trapsDict);

			if (activatedTraps.Count > 0)
			{
				var trapToDeactivate = GetTrapToDeactivate(coord, activatedTraps);
				if (!String.IsNullOrEmpty(trapToDeactivate))
				{
					_clanRules.GetClanState().trapsState.DeactivateTrap(coord, trapToDeactivate);
				}
				else
				{
					_clanRules.GetClanState().trapsState.SkipDeactivation(coord);
				}
			}

			return activatedTraps;
		}

		/// <summary>
		/// Stores defenderInfo on the cell and records a new fight in the attacker's log, creating
		/// the log on first use. The listener is attached only for the Attack call, so trophyCells
		/// holds exactly the cells that call changed. When currentPlayerId differs from the
		/// attacker, no traps or rewards are processed and the returned reward is empty.
		/// </summary>
		public virtual StartFightData StartFight(Coord coord, string currentPlayerId, string attackerPlayerId, ClanWarsCellData.DefenderInfo defenderInfo, DateTime now, Dictionary<string, int> defenderTrapsLevels)
		{
			trophyCells.Clear();

			ClanWarsCellData cell = _fieldRules[coord];
			cell.defender = defenderInfo;

			ClanWarsFightsLog fightLog = GetFightsLog(attackerPlayerId);
			if(fightLog == null)
			{
				fightLog = new ClanWarsFightsLog();
				GetState().warFightsLog.Add(attackerPlayerId, fightLog);
			}

			ClanWarsFight fight = new ClanWarsFight();
			fight.startTime = now;
			fight.attackerPlayerId = attackerPlayerId;
			fight.defenderPlayerId = cell.defender.playerId;
			fight.coord = coord;
			fightLog.fights.Add(fight);

			_fieldRules.cellUpdated.AddListener(OnCellUpdated);
			_fieldRules.Attack(coord);
			_fieldRules.cellUpdated.RemoveListener(OnCellUpdated);

			// If the attack already settled the cell, for example by winning it outright, the
			// status is no longer Fight and the fight is stored as finished at once.
			fight.finished = (cell.status != CellStatus.Fight);

			RewardData reward = new RewardData();
			List<string> activatedTraps = null;
			if (currentPlayerId == attackerPlayerId)
			{
				if (cell.hasDefender)
				{
					//attacking a filled cell. We should activate it's traps if any
					activatedTraps = ProcessTraps(coord, defenderTrapsLevels);
					cell.defender.activatedTrapsList = activatedTraps;
				}
				else
				{
					// An undefended cell has no fight to play, so trophies are collected and paid
					// right away.
					reward = CollectTrophies(coord, currentPlayerId, attackerPlayerId);
					_playRules.AddCurrencyFromReward(reward, EventSource.ClanWarBattle, true);
				}
			}
			
			StartFightData data = new StartFightData();
			data.reward = reward;
			data.enemyTrapsLevels = defenderTrapsLevels;
			// activatedTraps stays null unless a defended cell was attacked by the current player;
			// callers always receive a list.
			data.activatedTraps = activatedTraps ?? new List<string>();
			data.deactivatedTraps = _clanRules.GetClanState().trapsState.GetDeactivatedTraps(coord);

			return data;
		}

		public List<int> GetTrapDeactivationConfig()
		{
			return RefUtils.GetListOfInt(_reference, "clan_wars_deactivation_config");
		}

		/// <summary>
		/// Entry i of the deactivation config is how many skipped deactivations are needed once i
		/// traps have been deactivated; the index is clamped to the last entry. With config [2, 3,
		/// 5], one trap already deactivated and 3 skips, the requirement is 3, so a trap is picked.
		/// An empty config makes the requirement 0.
		/// </summary>
		public virtual string GetTrapToDeactivate(Coord coord, IList<string> activatedTraps)
		{
			if (activatedTraps == null)
			{
				return null;
			}
			var deactivationConfig = GetTrapDeactivationConfig();
			var trapsState = _clanRules.state.trapsState;
			var deactivatedTrapsCount = trapsState.GetDeactivatedTrapsCount(coord);
			var neededSkippedCountValue = deactivationConfig.Count <= 0 ? 0 : deactivationConfig[Mathf.Min(deactivatedTrapsCount, deactivationConfig.Count - 1)];
			var actualSkippedCount = trapsState.GetDeactivationSkippedCount(coord);
			var isTimeToDeactivateTrap = actualSkippedCount >= neededSkippedCountValue;
			if (!isTimeToDeactivateTrap)
			{
				return null;
			}
			// Unity's integer Random.Range excludes its upper bound, so each fired trap is equally
			// likely.
			var trapToDeactivate = activatedTraps[UnityEngine.Random.Range(0, Mathf.Max(0, activatedTraps.Count))];
			return trapToDeactivate;
		}

		/// <summary>
		/// Expects an unfinished fight in the attacker's log and closes the first one found. The
		/// cell is resolved as Win or Lose with the listener attached, so CollectTrophies sees the
		/// cells this resolution changed. Points and currency are credited only when the attacker
		/// is the current player.
		/// </summary>
		public virtual RewardData FinishFight(string currentPlayerId, string attackerPlayerId, bool win, DateTime now)
		{
			ClanWarsFight fight = GetActiveFight(attackerPlayerId);
			fight.finished = true;

			_fieldRules.cellUpdated.AddListener(OnCellUpdated);
			if (win)
			{
				_fieldRules.Win(fight.coord);
			}
			else
			{
				_fieldRules.Lose(fight.coord);
			}
			_fieldRules.cellUpdated.RemoveListener(OnCellUpdated);
			
			// After a win, CollectTrophies may still return an empty reward when the players
			// differ; Win is then set from the fight result.
			RewardData reward = win ? CollectTrophies(fight.coord, currentPlayerId, attackerPlayerId) : new RewardData();
			reward.Win = win;
			reward.VictoryPoints = GetClanWarsDuelVictoryPointsCount(win);

			if(attackerPlayerId == currentPlayerId)
			{
				_playRules.AddPVPWinPoints(reward.VictoryPoints);
				_playRules.AddCurrencyFromReward(reward, EventSource.ClanWarBattle, true);
			}

			return reward;
		}

		/// <summary>
		/// A trap fires when a roll in 0..99 is at or below its chance truncated to a percent. A
		/// chance of 0.25 becomes 25, so 26 of the 100 rolls fire. A chance of 1.0 always fires,
		/// and a chance of 0 still fires on a roll of 0. Traps whose state is not active are
		/// skipped before any roll.
		/// </summary>
		public List<string> ActivateTraps(Dictionary<string, int> trapsLevels, ClanWarTrapsState.TrapsDict traps)
		{
			List<string> activatedTraps = new List<string>();

			foreach (var trapInfo in trapsLevels)
			{
				ClanWarTrapsState.TrapState state;
				traps.TryGetValue(trapInfo.Key, out state);
				if (!state.active)
				{
					continue;
				}

				TrapRef trapRef = _playRules.reference.Find<TrapRef>(trapInfo.Key);
				float trapChance = trapRef.GetChance(trapInfo.Value);

				int percentChance = (int)(trapChance * 100);

				int randomChance = UnityEngine.Random.Range(0, 100);
				if (randomChance > percentChance)
				{
					continue;
				}
				activatedTraps.Add(trapInfo.Key);
			}
			return activatedTraps;
		}

		/// <summary>
		/// Besides answering, this moves the walker's current coord to the checked cell. Only
		/// Available or Lose cells can be attacked, so cells in Fight or already won are refused.
		/// </summary>
		public bool CoordCanBeAttacked(Coord coord)
		{
			if (!_fieldRules.cellDataWalker.GetMatrix().IsValid(coord))
			{
				return false;
			}
			_fieldRules.cellDataWalker.SetCurrentCoord(coord);
			var cell = _fieldRules.cellDataWalker.currentCell;
			return cell.status == CellStatus.Available || cell.status == CellStatus.Lose;
		}

		public bool PlayerCanAttack(string attackerPlayerId, DateTime now)
		{
			TimeSpan attackCooldown = GetTimeTillNextAttack(attackerPlayerId, now);

			if (attackCooldown.TotalSeconds > 0)
			{
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Returns MaxValue when there is no season name or season ref, which blocks attacks. It
		/// returns MinValue while the attacker has made fewer fights than countOfTurnsForPlayer.
		/// After that the wait is the cooldown minus the time since the latest fight began: a
		/// 30-minute cooldown and a fight 10 minutes ago leave 20 minutes, and a negative result
		/// allows an attack.
		/// </summary>
		public virtual TimeSpan GetTimeTillNextAttack(string attackerPlayerId, DateTime now)
		{
			string clanWarSeasonName = _clanRules.GetClanState().war.clanWarSeasonName;
			if(string.IsNullOrEmpty(clanWarSeasonName))
			{
				return TimeSpan.MaxValue;
			}

			ClanWarSeasonRef clanWarSeasonRef = _reference.Find<ClanWarSeasonRef>(clanWarSeasonName);
			if(clanWarSeasonRef == null)
			{
				return TimeSpan.MaxValue;
			}
			
			ClanWarsFightsLog fightLog = GetFightsLog(attackerPlayerId);
			//check for attack availability
			if (fightLog == null || fightLog.fights.Count < clanWarSeasonRef.countOfTurnsForPlayer)
			{
				return TimeSpan.MinValue;
			}
			
			ClanWarsFight lastFight = GetLastFight(fightLog);

			return clanWarSeasonRef.attackCooldownTimespan.Subtract(now - lastFight.startTime);
		}



		/// <summary>
		/// Returns the first unfinished fight in log order, or null when there is no log or every
		/// fight is finished.
		/// </summary>
		public ClanWarsFight GetActiveFight(string attackerPlayerId)
		{
			ClanWarsFight fight = null;

			ClanWarsFightsLog fightLog = GetFightsLog(attackerPlayerId);
			if (fightLog != null)
			{
				fight = fightLog.fights.Find(f => !f.finished);
			}
			return fight;
		}

		/// <summary>
		/// Sorts a copy of the fights by start time, newest first, so the stored log keeps its
		/// order.
		/// </summary>
		public virtual ClanWarsFight GetLastFight(string attackerPlayerId)
		{
			ClanWarsFight lastFight = null;

			ClanWarsFightsLog fightLog = GetFightsLog(attackerPlayerId);
			if (fightLog != null && fightLog.fights.Count > 0)
			{
				List<ClanWarsFight> sortedList = fightLog.fights.ToList();
				sortedList.Sort((a, b) => a.startTime.CompareTo(b.startTime) * -1);
				lastFight = sortedList[0];
			}

			return lastFight;
		}

		/// <summary>
		/// With a timer of 120 seconds, a fight is treated as ended 180 seconds after it started.
		/// </summary>
		public virtual DateTime GetFightEndTime(DateTime startTime)
		{
			int timerSeconds = RefUtils.GetInt(_playRules.reference, "pvp_mission_timer");

			//Add extra time to guarantee it
			return startTime.AddSeconds(timerSeconds * 1.5f);
		}

		/// <summary>
		/// Scans every attacker's log and only reports the overdue fights; nothing here marks them
		/// finished.
		/// </summary>
		public List<ClanWarsFight> CheckUnfinishedFights(DateTime now)
		{
			//hackish function for api to make sure that the user can't stay on the fight mission forever
			//to be sure it would be good to check this at every start and end.
			List<ClanWarsFight> unfinishedFights = new List<ClanWarsFight>();

			foreach (var attackerFightLog in GetState().warFightsLog)
			{
				foreach (var fightLog in attackerFightLog.Value.fights)
				{
					if (!fightLog.finished && GetFightEndTime(fightLog.startTime) < now)
					{
						unfinishedFights.Add(fightLog);
					}
				}
			}
			return unfinishedFights;
		}

		/// <summary>
		/// Creates the log dictionary on first use, so a caller that gets null can add a new log
		/// straight away, as StartFight does.
		/// </summary>
		public ClanWarsFightsLog GetFightsLog(string attackerPlayerId)
		{
			if (GetState().warFightsLog == null)
			{
				GetState().warFightsLog = new Dictionary<string, ClanWarsFightsLog>();
			}

			ClanWarsFightsLog log;
			return GetState().warFightsLog.TryGetValue(attackerPlayerId, out log) ? log : null;
		}

		/// <summary>
		/// Matches only by coord, so the first fight at that cell is returned whether or not it is
		/// finished.
		/// </summary>
		public ClanWarsFight GetFight(Coord coord, string attackerPlayerId)
		{
			ClanWarsFight fight = null;

			ClanWarsFightsLog log = GetFightsLog(attackerPlayerId);
			if (log != null)
			{
				fight = log.fights.Find(f => f.coord.Equals(coord));
			}
			return fight;
		}

		/// <summary>
		/// The strict comparison keeps the earliest of fights that share the newest start time. A
		/// fight starting at DateTime.MinValue is never chosen.
		/// </summary>
		public ClanWarsFight GetLastFight(ClanWarsFightsLog log)
		{
			ClanWarsFight fight = null;

			if (log != null)
			{
				DateTime startTime = DateTime.MinValue;
				for (int i = 0; i < log.fights.Count; i++)
				{
					if (log.fights[i].startTime > startTime)
					{
						startTime = log.fights[i].startTime;
						fight = log.fights[i];
					}
				}
			}
			return fight;
		}

		/// <summary>
		/// Computes A·n² + B·n + C over the member count and rounds it. For example, A 0.5, B 10, C
		/// 100 and 4 members give 8 + 40 + 100 = 148. Without a season ref the result is always
		/// 1000.
		/// </summary>
		public int GetInitialTrophiesCount()
		{
			string seasonName = _clanRules.GetClanState().war.clanWarSeasonName;
			ClanWarSeasonRef clanWarSeasonRef = _reference.Find<ClanWarSeasonRef>(seasonName);
			
			float trophyCoeffA = clanWarSeasonRef == null ? 0f : clanWarSeasonRef.initialTrophiesCoeffA;
			// This reads coefficient B for the linear term.
			float trophyCoeffB = clanWarSeasonRef == null ? 0f : clanWarSeasonRef.initialTrophiesCoeffB;
			float trophyCoeffC = clanWarSeasonRef == null ? 1000f : clanWarSeasonRef.initialTrophiesCoeffC;
			int membersCount = GetState().members_count;
			float formulaResult = trophyCoeffA*membersCount*membersCount + trophyCoeffB * membersCount + trophyCoeffC;
			
			return Mathf.RoundToInt(formulaResult);
		}

		/// <summary>
		/// Spends ceil(percentage × enemy trophies) over all non-Empty cells. The first pass
		/// collects a weight per cell and counts cells per rank order in cellByRang. The second
		/// pass turns weights into trophies, and a third pass tops up one rank when too many
		/// trophies were left over.
		/// </summary>
		protected void SetupTrophies(Dictionary<string, ClanMemberState.Rank> enemyRanks, long enemyTrophies, Dictionary<string, int> weightIndex)
		{
			string clanWarSeasonName = _clanRules.GetClanState().war.clanWarSeasonName;
			ClanWarSeasonRef season = _reference.Find<ClanWarSeasonRef>(clanWarSeasonName);

			float trophiesPercentage = season == null ? 0.2f : season.distributionTrophiesPercentage;
			// With the default 0.2 and 1003 enemy trophies, 200.6 is rounded up to 201.
			long clanTrophiesUsed = (long)Mathf.Ceil(trophiesPercentage * enemyTrophies);
			float distribution = 0;

			Dictionary<ClanWarsCellData, float> cellWeightMap = new Dictionary<ClanWarsCellData, float>(100);

			int[] cellByRang = new int[4];
			_fieldRules.cellDataWalker.GoThroughAll(cell =>
			{
					var cellRef = _fieldRules.GetCellRefFromCellData(cell);
					if (cellRef.type == CellType.Empty)
					{
						return false;
					}
					float weight;
					// A defended cell takes its weight from its rank's list at the defender's
					// weightIndex; an undefended cell takes the first weight of the empty-cell
					// list.
					if (cell.hasDefender)
					{
						var rank = enemyRanks[cell.defender.playerId];
						var index = weightIndex[cell.defender.playerId];
						var order = ClanWarSeasonRef.GetRankOrder(rank);
						float[] weightList = season.weightList[order];
						weight = weightList[index];
						cellByRang[order]++;
					}
					else
					{
						var emptyIndex = ClanWarSeasonRef.GetEmptyCellOrdinal();
						float[] weightList = season.weightList[emptyIndex];
						weight = weightList[0];
						cellByRang[emptyIndex]++;
					}

					cellWeightMap.Add(cell, weight);
					distribution += weight;
					return false;
			});

			// Both values use float division: 201 trophies over a total weight of 40 give 5.025
			// per weight with 1 left over.
			float trophiesForOneWeight = clanTrophiesUsed / distribution;
			float unusedTrophies = clanTrophiesUsed % distribution;
			var bonusedRank = GetRankWithTropheisBonus(cellByRang);

			int totalTrophiesUsed = 0;
			_fieldRules.cellDataWalker.GoThroughAll(cell =>
			{
					var cellRef = _fieldRules.GetCellRefFromCellData(cell);
					if (cellRef.type == CellType.Empty)
					{
						return false;
					}
					int trophies = 0;
					if (cell.hasDefender)
					{
						// Each cell of a defender is multiplied by that defender's cell count,
						// while only one share is added to the running total. For example, weight
						// 4 at 5.025 with two cells gives (int)40.2 = 40 trophies on each cell,
						// with 20 counted.
						int index = weightIndex[cell.defender.playerId] + 1;
						trophies = (int)(cellWeightMap[cell] * trophiesForOneWeight * index);
						totalTrophiesUsed += trophies / index;

						var enemyRank = enemyRanks[cell.defender.playerId];
						// Cells of the bonused rank get the leftover split by that rank's cell
						// count, scaled by the same multiplier. This applies only when more than
						// one trophy is left.
						if (bonusedRank.HasValue && unusedTrophies > 1.0f)
						{
							if (bonusedRank.Value == enemyRank)
							{
								var order = ClanWarSeasonRef.GetRankOrder(enemyRank);
								var bonusedTrophies = (int)(unusedTrophies * index / cellByRang[order]);
								trophies += bonusedTrophies;
								totalTrophiesUsed += bonusedTrophies;
							}
						}
					}
					else
					{
						trophies = (int)(cellWeightMap[cell] * trophiesForOneWeight);
						totalTrophiesUsed += trophies;
					}

					cell.trophiesCount = trophies;
					return false;
			});

			// If the counted total still falls short by more than one, each defended, non-Empty
			// cell of the bonused rank gets at least one extra trophy.
			var infelicity = clanTrophiesUsed - totalTrophiesUsed;

			if (infelicity > 1)
			{
				_fieldRules.cellDataWalker.GoThroughAll(cell =>
				{
						if (cell.hasDefender)
						{
							int index = weightIndex[cell.defender.playerId] + 1;

							var cellRef = _fieldRules.GetCellRefFromCellData(cell);
							if (cellRef.type == CellType.Empty)
							{
								return false;
							}
							var enemyRank = enemyRanks[cell.defender.playerId];
							if (bonusedRank.HasValue)
							{
								if (bonusedRank.Value == enemyRank)
								{
									var order = ClanWarSeasonRef.GetRankOrder(enemyRank);
									cell.trophiesCount += Math.Max((int)(infelicity * index) / cellByRang[order], 1);
								}
							}
						}
						return false;
				});
			}
		}

		/// <summary>
		/// coeffZList is indexed by rank order, or by the empty-cell ordinal when there is no rank.
		/// </summary>
		private float GetZCoefficient(ClanWarSeasonRef season, ClanMemberState.Rank? rank)
		{
			return rank == null ? season.coeffZList[ClanWarSeasonRef.GetEmptyCellOrdinal()] : season.coeffZList[ClanWarSeasonRef.GetRankOrder(rank.Value)];
		}

		/// <summary>
		/// Walks rank order indices from the last down to 1 and returns the rank of the first index
		/// that has cells. Index 0 is never checked, and null is returned when no checked index has
		/// cells.
		/// </summary>
		private ClanMemberState.Rank? GetRankWithTropheisBonus(int[] cellByRang)
		{
			ClanMemberState.Rank? rank = null;
			var rankOrders = ClanWarSeasonRef.GetRankOrder();

			for (int i = rankOrders.Count - 1; i > 0; i--)
			{
				if (cellByRang[i] > 0)
				{
					return rankOrders.FirstOrDefault(kv => kv.Value == i).Key;
				}
			}
			return rank;
		}

		/// <summary>
		/// Returns true only when this call moved the war to Ended.
		/// </summary>
		public bool FinishCurrentWarIfNeeded(DateTime now)
		{
			bool needToFinishWar = NeedFinishWar(now);
			if (!needToFinishWar)
			{
				return false;
			}

			FinishWar();

			return true;
		}

		public bool NeedFinishWar(DateTime now)
		{
			return GetWar().status != ClanWarStatus.Ended && IsWarFinished(now);
		}

		public bool CanStartNewWar(DateTime now)
		{
			if(!IsWarFinished(now))
			{
				return false;
			}

			ClanWarSeasonRef.TimeSlot timeSlot = GetCurrentActiveTimeSlot(now);
			if (timeSlot == null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Checks only the time slot, not whether a war is running.
		/// </summary>
		public bool CanStartFightInClanWar(DateTime now)
		{
			ClanWarSeasonRef.TimeSlot timeSlot = GetCurrentActiveTimeSlot(now);
			if (timeSlot == null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns null when the clan's season has ended, has no name or is unknown, or when no
		/// enabled slot covers now. A slot is enabled when its index is in warSlots, and the first
		/// enabled active slot in list order wins. The season is read from the clan's seasonRef,
		/// not from the war's season name.
		/// </summary>
		public ClanWarSeasonRef.TimeSlot GetCurrentActiveTimeSlot(DateTime now)
		{
			if(_clanRules.state.seasonEnd < now)
			{
				return null;
			}

			string seasonName = _clanRules.GetClanState().seasonRef;
			if (string.IsNullOrEmpty(seasonName))
			{
				return null;
			}

			ClanWarSeasonRef season = _reference.Find<ClanWarSeasonRef>(seasonName);
			if (season == null)
			{
				return null;
			}

			for (var i = 0; i < season.slots.Count; i++)
			{
				ClanWarSeasonRef.TimeSlot timeSlot = season.slots[i];

				bool isSlotEnabled = _clanRules.GetClanState().warSlots.IndexOf(i) != -1;
				if (!isSlotEnabled)
				{
					continue;
				}

				if (IsSlotDateTimeActive(timeSlot, now))
				{
					return timeSlot;
				}
			}
			return null;
		}

		/// <summary>
		/// Requires an exact match with the stored end time.
		/// </summary>
		public bool IsCurrentWarEndTime(DateTime time)
		{
			return _clanRules.GetClanState().war.endTime == time;
		}

		public bool IsWarFinished(DateTime now)
		{
			return IsWarFinished(_clanRules.GetClanState(), now);
		}

		/// <summary>
		/// A war counts as finished when it has no enemy clan id, its end time is past, or the
		/// season has ended.
		/// </summary>
		public static bool IsWarFinished(ClanState state, DateTime now)
		{
			return string.IsNullOrEmpty(state.war.enemyClanId) || state.war.endTime < now || state.seasonEnd < now;
		}

		/// <summary>
		/// Both bounds are exclusive, so at the exact start or finish moment the slot is inactive.
		/// </summary>
		private bool IsSlotDateTimeActive(ClanWarSeasonRef.TimeSlot slot, DateTime now)
		{
			return slot.GetStartTimeForDate(now) < now && now < slot.GetFinishTimeForDate(now);
		}

		private DateTime GetTimeOfWarEnding(ClanWarSeasonRef.TimeSlot slot, DateTime now)
		{
			return slot.GetFinishTimeForDate(now);
		}

		/// <summary>
		/// Compares only hour, minute and second of the war's begin time with each slot's start,
		/// ignoring the date. FindIndex returns -1 when none match.
		/// </summary>
		private int GetIndexOfTimeSlotByStartTime()
		{
			var seasonName = _clanRules.GetClanState().war.clanWarSeasonName;
			var season = _reference.Find<ClanWarSeasonRef>(seasonName);
			var startTime = GetWar().beginTime;

			var slotIndex = season.slots.FindIndex(slot =>
			{
				var sth = slot.startTime.Hour;
				var stm = slot.startTime.Minute;
				var sts = slot.startTime.Second;
				var ethour = startTime.Hour;
				var etminute = startTime.Minute;
				var etsec = startTime.Second;
				return (sth == ethour &&
								stm == etminute &&
								sts == etsec);
			});

			return slotIndex;
		}

		/// <summary>
		/// Grants and returns the first reward whose place range contains the place, so place 5
		/// with ranges 1–3 and 4–10 picks the second. It returns null, granting nothing, when
		/// eventId is empty or no range matches.
		/// </summary>
		public ClanWarSeasonRewardRef GetClanWarsRewardForPlace(string eventId,  long place, DateTime now)
		{
			if (!String.IsNullOrEmpty(eventId))
			{
				var eventRef = _reference.Get<ClanWarSeasonRef>(eventId);
				//now this is a json list, so it has to be ordered properly to support  this lookup
				var predef = eventRef.rewards.Find(reward => reward.place_from <= place && reward.place_to >= place);
				if (predef != null)
				{
					_playRules.GiveReward(predef, now, EventSource.ClanWarSeason);
				}

				return predef;
			}
			return null;
		}

		public string GetWarBeginningMessage()
		{
			return RefUtils.GetStringOrDefault(_reference, "clan_war_notification_message", "War has been started!");
		}

		public int GetMemberCountToPermitClanWar()
		{
			return RefUtils.GetIntOrDefault(_reference, "permit_clan_war_member_count", 3);
		}

		/// <summary>
		/// Each undefended cell adds its trophies to the total, and to collected when it is Win. A
		/// defender's trophies enter the total once, from the first cell seen. They count as
		/// collected only when every cell of that defender is Win, using the trophies of that first
		/// cell.
		/// </summary>
		public void CalculateTrophies(out int collected, out int total)
		{
			int localCollected = 0;
			int localTotal = 0;

			var defendersDefeatCheck = new Dictionary<string, Coord>();
			var defendersTrophies = new HashSet<string>();
			GetFieldRules().cellDataWalker.GoThroughAll(cell =>
			{
					var isCellDefeat = cell.status == CellStatus.Win;

					if (!cell.hasDefender)
					{
						localCollected += !isCellDefeat ? 0 : cell.trophiesCount;
						localTotal += cell.trophiesCount;
					}
					else
					{
						var defenderSeen = defendersDefeatCheck.ContainsKey(cell.defender.playerId);
						if (!defenderSeen)
						{
							// Stores the first cell's coord only if it is won; any unwon cell of
							// the defender sets the entry to null for good, so a later won cell
							// cannot restore it.
							defendersDefeatCheck.Add(cell.defender.playerId, !isCellDefeat ? null : CellUtils.ToCoord(cell));
						}
						else
						{
							if (!isCellDefeat)
							{
								defendersDefeatCheck[cell.defender.playerId] = null;
							}
						}

						if (!defendersTrophies.Contains(cell.defender.playerId))
						{
							defendersTrophies.Add(cell.defender.playerId);
							localTotal += cell.trophiesCount;
						}
					}
			
					return false;
			});

			foreach (var info in defendersDefeatCheck)
			{
				if (info.Value == null)
				{
					continue;
				}

				localCollected += GetFieldRules()[info.Value].trophiesCount;
			}

			total = localTotal;
			collected = localCollected;
		}
	}
}
