/*
 * Clan war data: a time slot with start and end, a battle log entry against an enemy clan with
 * trophy counts and its slot, and the bodies that start and finish a fight. The start body names
 * the attacker, cell coordinates, start time, the defender, the enemy's trap levels and the
 * deactivated traps.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class WarTimeSlot
    {
        public DateTime start;
        public DateTime end;

        /// <summary>
        /// No check is made that start precedes end.
        /// </summary>
        public WarTimeSlot(DateTime start, DateTime end)
        {
            this.start = start;
            this.end = end;
        }

        public override string ToString()
        {
            return string.Format("Start: {0}, End: {1}", start, end);
        }
    }

    [Serializable]
    public class ClanWarBattleLogEntry
    {
        public DateTime timestamp;
        public string enemyClan;
        public string enemyClanId;
        public long enemyClanCreationTime;
        public bool isAttacker;
        public long currentTrophies;
        public long maxTrophies;
        public WarTimeSlot timeSlot;

        public override string ToString()
        {
            // The slot is formatted through its own ToString, and a null timeSlot prints as empty
            // text.
            return string.Format("Timestamp: {0}, EnemyClan: {1}, EnemyClanId: {2}, IsAttacker: {3}, CurrentTrophies: {4}, MaxTrophies: {5}, TimeSlot: {6}", timestamp, enemyClan, enemyClanId, isAttacker, currentTrophies, maxTrophies, timeSlot);
        }
    }

    [Serializable]
    public class ClanWarFinishFightBody
    {
        public string attackerId;
        /// <summary>
        /// win is read from the attacker's side, named by attackerId.
        /// </summary>
        public bool win;
    }

    [Serializable]
    public class ClanWarStartFightBody
    {
        public string attackerId;
        public Coord coord;
        public DateTime startTime;
        public ClanWarsCellData.DefenderInfo defender;
        public Dictionary<string, int> enemyTrapsLevels;
        public List<string> deactivatedTraps;
    }
}
