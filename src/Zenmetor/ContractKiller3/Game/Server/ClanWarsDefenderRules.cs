/*
 * Holds the rules for a clan's base defence layout and its daily war slot schedule. It reads and
 * writes clan state that it fetches from ClanRules on every access. Defender assignments are a
 * dictionary from a cell coordinate's string form to a player id. Single-cell changes raise
 * defenderUpdated and mark the cached bridge count stale, so GetBridgesTaken recomputes it.
 * UpdateClanBaseSetupAndValidate replaces the whole setup, then runs ValidateDefendersSetup and
 * ValidateNotDefendedCells, and releases the management lock only when both pass. The war slot
 * methods trim, top up and promote the active and scheduled slot index lists against the season's
 * reference data.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;
using Zenmetor.ContractKiller3.Game.Server.ClanWars.Utils;
using Zenmetor.StringInterning;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class ClanWarsDefenderRules
    {
        /// <summary>
        /// For a change to one cell, this is raised first with the cell's previous defender, when
        /// there was one, and then with its new defender. The new defender is null when the cell
        /// was cleared.
        /// </summary>
        public readonly EventDispatcher<DefenderUpdatedEvent> defenderUpdated = new EventDispatcher<DefenderUpdatedEvent>();

        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("Clan.DefenderRules");
            }
        }

        //references
        protected readonly PlayRules _playRules;
        protected readonly ClanRules _clanRules;

        protected int _totalBridgesTaken = -1;

        public ClanWarsDefenderRules(PlayRules playRules, ClanRules clanRules)
        {
            _playRules = playRules;
            _clanRules = clanRules;
        }

        /// <summary>
        /// Resolved on each read from the clan's currently equipped base map, so it follows map
        /// changes without any caching here.
        /// </summary>
        public ClanWarFieldRef fieldRef { get { return _playRules.reference.Get<ClanWarFieldRef>((InternedString)_clanState.clanInventory.GetEquippedBaseMap()); } }

        /// <summary>
        /// Moves the walker to coord and then reads its current cell, so both steps must happen in
        /// this order.
        /// </summary>
        public ClanWarFieldCellRef this[Coord coord]
        {
            get
            {
                walker.SetCurrentCoord(coord);
                return walker.currentCell;
            }
        }

        public ClanWarFieldCellRef this[int row, int col]
        {
            get { return this[new Coord(row, col)]; }
        }

        /// <summary>
        /// True when the player is outside any clan, or when someone holds the lock and that
        /// someone is not playerId. Example: locker "A" and player "B" gives true; player "A" gives
        /// false; an empty locker (after UnlockBaseManagement) gives false for any clan member.
        /// </summary>
        public bool IsManagementLockedToMe(string playerId)
        {
            return !_clanRules.IsInClan() || (!string.IsNullOrEmpty(_clanState.baseLockerPlayerId) && !IsManagementLockedBy(playerId));
        }

        /// <summary>
        /// Exact match on the stored locker id; a null locker never matches.
        /// </summary>
        public bool IsManagementLockedBy(string playerId)
        {
            return _clanState.baseLockerPlayerId != null && _clanState.baseLockerPlayerId == playerId;
        }

        /// <summary>
        /// Replaces the whole setup and marks the bridge count stale. Unlike SetDefender, it
        /// dispatches no defenderUpdated events.
        /// </summary>
        public virtual void UpdateClanBaseSetup(Dictionary<string, string> defendersSetup)
        {
            _clanState.clanInventory.SetMapDefendersSetup(defendersSetup);
            _totalBridgesTaken = -1;
        }

        /// <summary>
        /// A missing key leaves curDefId null, so a cell with no entry counts as matching when
        /// defenderId is null.
        /// </summary>
        protected bool SameDefenderCellFilter(Coord coord, Dictionary<string, string> setup, string defenderId)
        {
            string curDefId;
            setup.TryGetValue(coord.ToString(), out curDefId);
            return curDefId == defenderId;
        }

        /// <summary>
        /// Collects the connected group of cells held by defenderId that contains startingCoord.
        /// usedCoords is both the result and the visited set. The filter lets the walker enter only
        /// unvisited cells with the same defender, and the callback records each one entered. The
        /// setup is read again for every candidate cell.
        /// </summary>
        private HashSet<Coord> GetAllNeighbourCells(Coord startingCoord, string defenderId)
        {
            HashSet<Coord> usedCoords = new HashSet<Coord>();
            usedCoords.Add(startingCoord);
            walker.TraverseNeighboursRecursive(startingCoord, cell => !usedCoords.Contains(cell.ToCoord()) && SameDefenderCellFilter(cell.ToCoord(), GetClanBaseDefendersSetup(), defenderId),
                cell =>
                {
                    if (!usedCoords.Contains(cell.ToCoord())) //HashSet has no such method as TryAdd
                    {
                        usedCoords.Add(cell.ToCoord());
                    }
                    return true;
                });
            return usedCoords;
        }

        /// <summary>
        /// Runs ordered checks and returns the first failure. As a side effect it removes every
        /// placed defender from nonAssignedMembers, which the caller then passes to
        /// ValidateNotDefendedCells. The checks cover the clan bridge cap, per-entry validity,
        /// field coverage, personal bridge caps and connectivity.
        /// </summary>
        public ClanWarRules.ErrorCode ValidateDefendersSetup(HashSet<string> clanMembers, HashSet<string> nonAssignedMembers)
        {
            if (GetBridgesTaken() > _clanRules.GetClanMaxBridgesCount())
            {
                return ClanWarRules.ErrorCode.TOO_MANY_BRIDGES;
            }

            Dictionary<string, string> defendersSetup = _clanRules.state.clanInventory.GetMapDefendersSetup();
            foreach (var kv in defendersSetup)
            {
                string cellKey = kv.Key;
                string defender = kv.Value;

                // An entry with a blank defender passes here; only non-blank ids must belong to
                // clanMembers.
                if (string.IsNullOrEmpty(cellKey) || (!string.IsNullOrEmpty(defender) && !clanMembers.Contains(defender)))
                {
                    return ClanWarRules.ErrorCode.INVALID_MEMBER_FOUND;
                }

                // Keys are parsed back into a Coord, matching how SetDefender writes them with
                // coord.ToString().
                Coord coord = new Coord(cellKey);
                if (!walker.GetMatrix().IsValid(coord))
                {
                    return ClanWarRules.ErrorCode.INVALID_DEFENDERS_SETUP;
                }

                walker.SetCurrentCoord(coord);
                // An entry on an Empty cell is rejected even if its defender is blank.
                if (walker.currentCell.type == CellType.Empty)
                {
                    return ClanWarRules.ErrorCode.INVALID_DEFENDERS_SETUP;
                }

                if (string.IsNullOrEmpty(defender))
                {
                }
                else
                {
                    // Removing an id that is already gone does nothing, so a member on several
                    // cells is removed once.
                    nonAssignedMembers.Remove(defender);
                }
            }

            int assignedCells = 0;
            // Counts non-empty cells with a non-blank defender; the lambda returns false every
            // time. Example: 7 non-empty cells, 5 of them defended, gives assignedCells = 5.
            walker.GoThroughAll(cell =>
            {
                if (cell.type == CellType.Empty)
                {
                    return false;
                }
                else
                {
                    string curDefId = null;
                    if (defendersSetup.TryGetValue(cell.ToCoord().ToString(), out curDefId) && !string.IsNullOrEmpty(curDefId))
                    {
                        assignedCells++;
                    }
                }
                return false;
            });

            // Example: 10 members with 4 unplaced gives 6 placed. With 8 assignable cells this
            // returns SHOULD_ASSIGN_MORE_MEMBERS; with 6 it passes on.
            int assignedMembers = clanMembers.Count - nonAssignedMembers.Count;
            if (nonAssignedMembers.Count > 0 && assignedMembers < fieldRef.assignableCellsCount)
            {
                return ClanWarRules.ErrorCode.SHOULD_ASSIGN_MORE_MEMBERS;
            }

            foreach (string clanMember in clanMembers)
            {
                List<Coord> memberCoords = GetCoordsOfDefender(clanMember);
                if (memberCoords == null || memberCoords.Count < 1)
                {
                    // A member without cells is an error only while assignable cells outnumber
                    // defended ones. Example: 8 assignable and 5 assigned gives
                    // UNASSIGNED_DEFENDER.
                    if (fieldRef.assignableCellsCount > assignedCells)
                    {
                        return ClanWarRules.ErrorCode.UNASSIGNED_DEFENDER;
                    }
                }

                // Compares the member's number of cells with the cap that personal rules derive
                // from that member's contribExp.
                if (memberCoords != null && memberCoords.Count > _playRules.GetPersonalRules().GetMaxBridgesCountByContribExp(_clanRules.GetMember(clanMember).contribExp))
                {
                    return ClanWarRules.ErrorCode.TOO_MANY_BRIDGES;
                }

                if (memberCoords != null && memberCoords.Count > 0)
                {
                    // Flood-fills from the member's first cell. Example: three cells, two adjacent
                    // and one apart, give a group of 2, not 3, so the result is
                    // UNLINKED_CELL_DETECTED.
                    HashSet<Coord> usedCoords = GetAllNeighbourCells(memberCoords[0], clanMember);
                    if (usedCoords.Count != memberCoords.Count)
                    {
                        return ClanWarRules.ErrorCode.UNLINKED_CELL_DETECTED;
                    }
                }
            }

            return ClanWarRules.ErrorCode.NO_ERROR;
        }

        /// <summary>
        /// Runs only while some members are unplaced. Once every member has a cell, undefended
        /// cells are allowed; otherwise any non-empty cell without a defender fails.
        /// </summary>
        public ClanWarRules.ErrorCode ValidateNotDefendedCells(HashSet<string> nonAssignedMembers)
        {
            Dictionary<string, string> defendersSetup = _clanRules.state.clanInventory.GetMapDefendersSetup();

            if (nonAssignedMembers.Count == 0)
            {
                return ClanWarRules.ErrorCode.NO_ERROR;
            }

            ClanWarRules.ErrorCode error = ClanWarRules.ErrorCode.NO_ERROR;
            walker.GoThroughAll(cellRef =>
            {
                if (cellRef.type == CellType.Empty)
                {
                    return false;
                }

                string defender;
                if (!defendersSetup.TryGetValue(cellRef.ToCoord().ToString(), out defender) || string.IsNullOrEmpty(defender))
                {
                    error = ClanWarRules.ErrorCode.NOT_DEFENDED_CELLS_FOUND;
                    // Returning true here stops the walk at the first undefended
                    // non-empty cell.
                    return true;
                }

                return false;
            });

            return error;
        }

        /// <summary>
        /// The new setup is stored before validation, so it stays in the inventory even when a
        /// check fails. In that case the lock is kept.
        /// </summary>
        public ClanWarRules.ErrorCode UpdateClanBaseSetupAndValidate(Dictionary<string, string> defendersSetup, string clanMapId)
        {
            if (string.IsNullOrEmpty(clanMapId) || clanMapId != _clanState.clanInventory.GetEquippedBaseMap())
            {
                return ClanWarRules.ErrorCode.INVALID_MAP;
            }

            UpdateClanBaseSetup(defendersSetup);

            // Both sets start with every member id; ValidateDefendersSetup strips the placed ones
            // from the second.
            HashSet<string> allClanMembers = new HashSet<string>(_clanState.members.Select(m => m.player_info.playerId));
            HashSet<string> nonAssignedMembers = new HashSet<string>(allClanMembers);

            ClanWarRules.ErrorCode error = ValidateDefendersSetup(allClanMembers, nonAssignedMembers);
            if (error != ClanWarRules.ErrorCode.NO_ERROR)
            {
                return error;
            }

            error = ValidateNotDefendedCells(nonAssignedMembers);
            if (error != ClanWarRules.ErrorCode.NO_ERROR)
            {
                return error;
            }

            // Reached only when both validations return NO_ERROR.
            UnlockBaseManagement();
            return ClanWarRules.ErrorCode.NO_ERROR;
        }

        /// <summary>
        /// Each defender's first cell is free, and every extra cell counts as one bridge. Example:
        /// A on 3 cells, B on 1 and C on 2 gives (3-1)+(1-1)+(2-1) = 3. Blank entries are skipped.
        /// </summary>
        public int CalculateBridgesOnMap()
        {
            Dictionary<string, string> defendersSetup = GetClanBaseDefendersSetup();

            Dictionary<string, int> defenderBridgesCount = new Dictionary<string, int>();
            foreach (var kv in defendersSetup)
            {
                var defender = kv.Value;
                if (string.IsNullOrEmpty(defender))
                {
                    continue;
                }

                var memberCount = 0;
                if (defenderBridgesCount.TryGetValue(defender, out memberCount))
                {
                    defenderBridgesCount[defender] = memberCount + 1;
                }
                else
                {
                    defenderBridgesCount.Add(defender, 1);
                }
            }

            int result = 0;
            foreach (var kv in defenderBridgesCount)
            {
                result += kv.Value - 1;
            }
            return result;
        }

        public int GetBridgesTaken()
        {
            // -1 means "not computed". SetDefender resets it after every change, and
            // UpdateClanBaseSetup resets it when it replaces the whole setup.
            if (_totalBridgesTaken == -1)
            {
                _totalBridgesTaken = CalculateBridgesOnMap();
            }

            return _totalBridgesTaken;
        }

        /// <summary>
        /// Runs the ClanMapUtils fill for this one member and then reports the cell it got.
        /// Defenders already sitting on the free positions are recorded beforehand. If the member
        /// lands on one of them, listeners first hear about the displaced defender. Returns null
        /// when the member still has no cell afterwards.
        /// </summary>
        public virtual Coord AssignToFreeCell(ClanMemberState member)
        {
            HashSet<ClanMemberState> unassigned = new HashSet<ClanMemberState>();
            List<Coord> freePositions = new List<Coord>();
            HashSet<ClanMemberState> currentMember = new HashSet<ClanMemberState> { member };

            ClanMapUtils.FillUnassignedData(_clanState.clanInventory, currentMember, _playRules.reference, unassigned, freePositions);

            Dictionary<Coord, string> previousDefenders = new Dictionary<Coord, string>();
            foreach (var coord in freePositions)
            {
                string defender = GetDefender(coord);
                if (!string.IsNullOrEmpty(defender))
                {
                    previousDefenders.Add(coord, defender);
                }
            }

            ClanMapUtils.PreFillField(_playRules.reference, _clanState.clanInventory, currentMember, unassigned, freePositions, new ClanWars.Utils.EntranceLowPriorityFillAlgorithm());

            // Takes the first matching entry only, so for a member on several cells this is
            // whichever the dictionary yields first.
            Coord targetCoord = GetCoordOfDefender(member.player_info.playerId);

            if (targetCoord != null)
            {
                string previousDefender;
                if (previousDefenders.TryGetValue(targetCoord, out previousDefender))
                {
                    defenderUpdated.Dispatch(new DefenderUpdatedEvent(targetCoord, previousDefender));
                }
                defenderUpdated.Dispatch(new DefenderUpdatedEvent(targetCoord, member.player_info.playerId));
            }

            return targetCoord;
        }

        /// <summary>
        /// Clearing goes through SetDefender, which removes the key, dispatches events and marks
        /// the bridge count stale.
        /// </summary>
        public void FreeCell(Coord coord)
        {
            string prevDefender = GetDefender(coord);
            SetDefender(coord, null);
        }

        public void RemoveDefender(string playerId)
        {
            // The coordinate list is built in full before any cell is freed, so the setup
            // dictionary is not modified while it is being enumerated.
            List<Coord> coords = GetCoordsOfDefender(playerId);
            for (int i = 0; i < coords.Count; i++)
            {
                FreeCell(coords[i]);
            }
        }

        protected virtual void SetDefender(Coord coord, string defenderId)
        {
            // for perfomance guess
            string oldDefId = null;
            GetClanBaseDefendersSetup().TryGetValue(coord.ToString(), out oldDefId);
            // An unchanged value returns early, so no events fire and the bridge cache keeps its
            // value.
            if (oldDefId == defenderId)
            {
                return;
            }

            // A blank id deletes the key rather than storing an empty value, so lookups for
            // cleared cells find nothing.
            if (!string.IsNullOrEmpty(defenderId))
            {
                GetClanBaseDefendersSetup()[coord.ToString()] = defenderId;
            }
            else
            {
                GetClanBaseDefendersSetup().Remove(coord.ToString());
            }

            if (!string.IsNullOrEmpty(oldDefId))
            {
                defenderUpdated.Dispatch(new DefenderUpdatedEvent(coord, oldDefId));
            }
            defenderUpdated.Dispatch(new DefenderUpdatedEvent(coord, defenderId));
            _totalBridgesTaken = -1;
        }

        public virtual string GetDefender(Coord coord)
        {
            return ClanMapUtils.GetDefender(GetClanBaseDefendersSetup(), coord);
        }

        public Coord GetCoordOfDefender(string playerId)
        {
            Dictionary<string, string> defSetup = _clanState.clanInventory.GetMapDefendersSetup();
            if (defSetup != null)
            {
                // When nothing matches, FirstOrDefault returns a default pair whose Key is null,
                // which leads to the null result below.
                string key = defSetup.FirstOrDefault(kv => kv.Value == playerId).Key;
                if (key != null)
                {
                    return new Coord(key);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns an empty list, not null, when the setup is missing or the player holds no cell.
        /// </summary>
        public List<Coord> GetCoordsOfDefender(string playerId)
        {
            List<Coord> result = new List<Coord>();

            Dictionary<string, string> defSetup = _clanState.clanInventory.GetMapDefendersSetup();
            if (defSetup == null)
            {
                return result;
            }

            foreach (var kv in defSetup)
            {
                if (kv.Value != playerId)
                {
                    continue;
                }
                result.Add(new Coord(kv.Key));
            }

            return result;
        }

        public virtual bool HasDefender(Coord coord)
        {
            return !string.IsNullOrEmpty(GetDefender(coord));
        }

        public virtual void LockBaseManagement(string playerId)
        {
            _clanState.baseLockerPlayerId = playerId;
        }

        /// <summary>
        /// Stores string.Empty rather than null; IsManagementLockedToMe and IsManagementLockedBy
        /// treat both as unlocked.
        /// </summary>
        public virtual void UnlockBaseManagement()
        {
            _clanState.baseLockerPlayerId = string.Empty;
        }

        public string GetDefaultFieldId()
        {
            return _playRules.reference.GetStringOrDefault("clan_wars_default_field", string.Empty);
        }

        /// <summary>
        /// Runs at most once per day-of-year value. The timestamp is updated before the pending
        /// check, so a day with nothing scheduled is still used up. Example: last update on day 40,
        /// now on day 41, schedule [1,3]: warSlots becomes [1,3], the schedule becomes empty, and
        /// the prefill follows.
        /// </summary>
        public virtual bool UpdateClanWarSlots(DateTime now)
        {
            if (_clanState.lastUpdateWarSlotsTime.DayOfYear == now.DayOfYear)
            {
                return false;
            }
            _clanState.lastUpdateWarSlotsTime = now;
            if (_clanState.schedulingWarSlots == null || _clanState.schedulingWarSlots.Count == 0)
            {
                return false;
            }
            SetWarSlots(_clanState.schedulingWarSlots);
            _clanState.schedulingWarSlots = new List<int>();
            PrefillClanWarSlots(now);
            return true;
        }

        /// <summary>
        /// Sets the slots without stamping lastWarSlotsChange, so the change cooldown is
        /// unaffected, unlike the overload that takes a time.
        /// </summary>
        public void SetWarSlots(List<int> newWarSlots)
        {
            _clanState.warSlots = newWarSlots;
        }

        /// <summary>
        /// Returns false with no changes when the season is missing or unknown. Otherwise it fits
        /// both lists to the season, then tops up warSlots to countOfDailySlots. Returns true when
        /// anything changed.
        /// </summary>
        public virtual bool PrefillClanWarSlots(DateTime now)
        {
            string seasonRef = _clanState.seasonRef;
            if (string.IsNullOrEmpty(seasonRef))
            {
                return false;
            }

            ClanWarSeasonRef clanWarSeason = _playRules.reference.Find<ClanWarSeasonRef>(seasonRef);
            if (clanWarSeason == null)
            {
                return false;
            }

            if (_clanState.warSlots == null)
            {
                _clanState.warSlots = new List<int>();
            }

            int seasonSlotsCount = clanWarSeason.slots.Count;
            bool changesExist = false;

            // Drops indices the season lacks. Example: a season with 6 slots turns [2,5,7] into
            // [2,5].
            if (_clanState.warSlots.RemoveAll(s => s >= seasonSlotsCount) > 0)
            {
                changesExist = true;
            }
            if (_clanState.schedulingWarSlots != null && _clanState.schedulingWarSlots.RemoveAll(s => s >= seasonSlotsCount) > 0)
            {
                changesExist = true;
            }

            // Trims from the end. Example: a daily count of 2 turns [1,4,5] into [1,4].
            while (_clanState.warSlots.Count > clanWarSeason.countOfDailySlots)
            {
                _clanState.warSlots.RemoveAt(_clanState.warSlots.Count - 1);
                changesExist = true;
            }
            while (_clanState.schedulingWarSlots != null && _clanState.schedulingWarSlots.Count > clanWarSeason.countOfDailySlots)
            {
                _clanState.schedulingWarSlots.RemoveAt(_clanState.schedulingWarSlots.Count - 1);
                changesExist = true;
            }

            // A short schedule is discarded as null rather than filled; later code guards against
            // the null.
            if (_clanState.schedulingWarSlots != null && _clanState.schedulingWarSlots.Count < clanWarSeason.countOfDailySlots)
            {
                _clanState.schedulingWarSlots = null;
                changesExist = true;
            }

            // A list that is already full returns here, so no random picks are made.
            if (_clanState.warSlots.Count == clanWarSeason.countOfDailySlots)
            {
                return changesExist;
            }

            List<int> lockedSlots = new List<int>();
            List<int> unlockedSlots = new List<int>();
            int activeSlot = -1;
            // Sorts each unused slot into one of three groups. A slot running now becomes
            // activeSlot; if several are running, the highest index wins. A slot not yet started
            // today goes to the unlocked list, and one already finished goes to the locked list.
            // Start or finish exactly equal to now counts as neither running nor unlocked.
            for (int i = 0; i < clanWarSeason.slots.Count; i++)
            {
                if (!_clanState.warSlots.Contains(i))
                {
                    if (clanWarSeason.slots[i].GetStartTimeForDate(now) < now && now < clanWarSeason.slots[i].GetFinishTimeForDate(now))
                    {
                        activeSlot = i;
                    }
                    else if (IsSlotAvailableForChangeNow(clanWarSeason.slots[i], now))
                    {
                        unlockedSlots.Add(i);
                    }
                    else
                    {
                        lockedSlots.Add(i);
                    }
                }
            }

            Utils.Shuffle(unlockedSlots);
            Utils.Shuffle(lockedSlots);


            // Takes unlocked slots first, then locked ones, until the list is full. Example: daily
            // count 3, warSlots [0], unlocked [4,2], locked [1] gives [0,4,2].
            for (int i=0; _clanState.warSlots.Count != clanWarSeason.countOfDailySlots && i < unlockedSlots.Count + lockedSlots.Count; i++)
            {
                if (i < unlockedSlots.Count)
                {
                    _clanState.warSlots.Add(unlockedSlots[i]);
                }
                else
                {
                    _clanState.warSlots.Add(lockedSlots[i - unlockedSlots.Count]);
                }
            }

            // A running slot is added only when the other groups could not fill the list.
            if (activeSlot >= 0 && _clanState.warSlots.Count != clanWarSeason.countOfDailySlots)
            {
                _clanState.warSlots.Add(activeSlot);
            }

            // Sorting ascending makes the stored order independent of the shuffled picks.
            _clanState.warSlots.Sort();
            return true;
        }

        /// <summary>
        /// Only the number of slots is checked against countOfDailySlots.
        /// </summary>
        public virtual bool CanChangeToThisWarSlots(List<int> newWarSlots)
        {
            string seasonRef = _clanState.seasonRef;
            if (string.IsNullOrEmpty(seasonRef))
            {
                return false;
            }
            var season = _playRules.reference.Get<ClanWarSeasonRef>(seasonRef);
            return newWarSlots.Count <= season.countOfDailySlots;
        }

        /// <summary>
        /// Changes are allowed strictly after the cooldown. Example: a change at 10:00 with a
        /// 30-minute lock allows the next one only after 10:30.
        /// </summary>
        public virtual bool CanChangeWarSlots(DateTime now)
        {
            if (string.IsNullOrEmpty(_clanState.seasonRef))
            {
                return false;
            }
            var minutes = _playRules.consts.MinutesForLockChangingWarSlots;
            return now > _clanState.lastWarSlotsChange.AddMinutes(minutes);
        }

        /// <summary>
        /// Slots that have already started today may be neither added nor removed. Example: slot 2
        /// has started and the current list includes it, so a new list without 2 returns false.
        /// </summary>
        public virtual bool CanSetWarSlotsNow(List<int> warSlots, DateTime now)
        {
            if (string.IsNullOrEmpty(_clanState.seasonRef))
            {
                return false;
            }

            var season = _playRules.reference.Get<ClanWarSeasonRef>(_clanState.seasonRef);
            for (int slotIndex = 0; slotIndex < season.slots.Count; ++slotIndex)
            {
                ClanWarSeasonRef.TimeSlot curSlot = season.slots[slotIndex];
                if (!IsSlotAvailableForChangeNow(curSlot, now)
                    && warSlots.Contains(slotIndex) != _clanState.warSlots.Contains(slotIndex))
                {
                    return false;
                }

            }
            return true;
        }

        public bool IsSlotAvailableForChangeNow(ClanWarSeasonRef.TimeSlot slot, DateTime now)
        {
            // A slot can change only strictly before today's start time.
            return slot.GetStartTimeForDate(now) > now;
        }

        /// <summary>
        /// Stamps the time so CanChangeWarSlots enforces its cooldown.
        /// </summary>
        public virtual void SetWarSlots(List<int> warSlots, DateTime now)
        {
            _clanState.lastWarSlotsChange = now;
            _clanState.warSlots = warSlots;
        }

        public virtual bool CanChangeSchedulingWarSlots(DateTime now)
        {
            if (string.IsNullOrEmpty(_clanState.seasonRef))
            {
                return false;
            }
            var minutes = _playRules.consts.MinutesForLockChangingSchedulingWarSlots;
            return now > _clanState.lastSchedulingWarSlotsChange.AddMinutes(minutes);
        }

        public virtual void SetSchedulingWarSlots(List<int> schedulingWarSlots, DateTime now)
        {
            _clanState.lastSchedulingWarSlotsChange = now;
            _clanState.schedulingWarSlots = schedulingWarSlots;
        }
        /// <summary>
        /// Promotes the schedule immediately, without the day check or prefill of
        /// UpdateClanWarSlots. Resetting the schedule stamp to default DateTime lets
        /// CanChangeSchedulingWarSlots pass right away.
        /// </summary>
        public virtual void CheatForceFuture()
        {
            if (!_clanRules.IsInClan())
            {
                return;
            }
            if (_clanState.schedulingWarSlots == null || _clanState.schedulingWarSlots.Count == 0)
            {
                return;
            }
            SetWarSlots(_clanState.schedulingWarSlots);
            _clanState.schedulingWarSlots = new List<int>();
            _clanState.lastSchedulingWarSlotsChange = new DateTime();
        }

        protected Dictionary<string, string> GetClanBaseDefendersSetup()
        {
            return _clanState.clanInventory.GetMapDefendersSetup();
        }

        /// <summary>
        /// Looked up through ClanMapUtils for the equipped map on every read, so each use reflects
        /// the current map.
        /// </summary>
        protected HexagonalFieldWalker<ClanWarFieldCellRef> walker { get { return ClanMapUtils.GetWalker(_clanState.clanInventory.GetEquippedBaseMap(), _playRules.reference); } }
        /// <summary>
        /// Fetched from ClanRules on every access; this class keeps no copy of the clan state.
        /// </summary>
        protected ClanState _clanState { get { return _clanRules.GetClanState(); } }
    }
}
