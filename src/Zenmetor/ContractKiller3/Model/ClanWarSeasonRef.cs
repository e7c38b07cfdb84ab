/*
 * Season settings for clan wars. CacheReference turns the raw data into ready values: the cooldown
 * in minutes becomes a TimeSpan, the convertedList text becomes daily TimeSlots, and reward ids
 * become ClanWarSeasonRewardRef objects sorted by place_from. It also turns the flat weight and
 * coefficient fields into arrays indexed by rank. Rank indexes come from GetRankOrder, a static
 * table built once from the Rank enum and shared by all seasons; the empty cell uses the index
 * just past the ranks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.StringInterning;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Model
{
	[Serializable]
    public class ClanWarSeasonRef : EntityRef
    {
        public int seasonNumber { get; set; }
        /// <summary>
        /// Кол-во ячеек для атаки (или удара по своим клеткам) за одну игровую сессию - 18ч
        /// </summary>
        public int countOfTurnsForPlayer { get; set; }
        public int countOfDailySlots;

        //! Стringified список объектов internal TimeSlot присутствует в Refs.xml
        [ConvertedList(typeof(TimeSlot))] 
        public string convertedList;
        public List<string> reward_ids = new List<string>();
        public string rules_prefab;

        /// <summary>
        /// Время ожидания после начала боя, 
        /// поиск противника при завершении прогрева или прерывание боя, в минутах
        /// </summary>
        public float attackCooldown;
        [NonSerialized] public TimeSpan attackCooldownTimespan;  //! Конвертируется из attackCooldown

        public float distributionTrophiesPercentage;

        // Weighted distribution of rewards
        public float weightClanLeader5Cell, weightClanLeader4Cell, weightClanLeader3Cell, weightClanLeader2Cell, weightClanLeader1Cell;
        public float weightOfficer5Cell, weightOfficer4Cell, weightOfficer3Cell, weightOfficer2Cell, weightOfficer1Cell;
        public float weightMember5Cell, weightMember4Cell, weightMember3Cell, weightMember2Cell, weightMember1Cell;
        public float weightEmptyCell;

        // Coefficients of currency reward distribution
        public float
            initialTrophiesCoeffA,
            initialTrophiesCoeffB,
            initialTrophiesCoeffC,
            currencyRewardCoeffA,
            currencyRewardCoeffZforEmptyCell,
            currencyRewardCoeffZforClanLeader,
            currencyRewardCoeffZforOfficier,
            currencyRewardCoeffZforMember;

        public List<TimeSlot> slots = new List<TimeSlot>();
        public List<ClanWarSeasonRewardRef> rewards = new List<ClanWarSeasonRewardRef>();
        /// <summary>
        /// One row per rank index plus one for empty cells. Four rows fit only when Rank has
        /// exactly three values, since the empty row goes at index Count.
        /// </summary>
        public float[][] weightList = new float[4][];
        public float[] coeffZList = new float[4];
        private static Dictionary<ClanMemberState.Rank, int> _rankOrderCache;


        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);

            // attackCooldown is in minutes. Here seconds holds the fractional minute in seconds,
            // allSeconds holds whole minutes, onlySeconds holds minutes past the hour and min
            // holds whole hours. For 90.5 this gives 30, 90, 30 and 1, so TimeSpan(0,1,30,30) is 1
            // h 30 min 30 s.
            int seconds = (int)Math.Floor(attackCooldown * 60) % 60;
            int allSeconds = (int)Math.Floor(attackCooldown);
            int onlySeconds = allSeconds % 60;
            int min = (int)Math.Floor(allSeconds / 60d);

            attackCooldownTimespan = new TimeSpan(0, min, onlySeconds, seconds);
            slots = RefUtils.ReadAll<TimeSlot>(convertedList); //Ну вот это и есть конверсия

            if (reward_ids != null)
            {
                // rewards is appended to rather than rebuilt, so entries from any earlier call
                // stay in the list.
                foreach (string reward_id in reward_ids)
                {
                    var r = iReference.Find<ClanWarSeasonRewardRef>((InternedString)reward_id);
                    rewards.Add(r);
                }
            }
            // List.Sort is not stable, so rewards that share a place_from may come in any order.
            rewards.Sort((x, y) => x.place_from.CompareTo(y.place_from));

            CacheRewardsWeight();
            CacheCoefficientZ();
        }


        #region public TimeSlot context

        public class TimeSlot
        {
            public DateTime startTime;
            public DateTime finishTime;

            /// <summary>
            /// Стандартная привязка текущей даты с часами из startTime
            /// </summary>
            public DateTime GetStartTimeForDate(DateTime now)
            {
                // Combines the date of now with the time of day of startTime; the result has
                // DateTimeKind.Unspecified whatever the kind of now.
                return new DateTime(
                    now.Year, now.Month, now.Day,
                    startTime.Hour, startTime.Minute, startTime.Second, startTime.Millisecond
                );
            }

            /// <summary>
            /// Both times land on the same date, so a slot that crosses midnight gets a finish
            /// before its start.
            /// </summary>
            public DateTime GetFinishTimeForDate(DateTime now)
            {
                return new DateTime(
                    now.Year, now.Month, now.Day,
                    finishTime.Hour, finishTime.Minute, finishTime.Second, finishTime.Millisecond
                );
            }
        }

        #endregion


        #region private members

        private void CacheCoefficientZ()
        {
            var ro = GetRankOrder();
            // Each Z coefficient goes to its rank's index, and the empty-cell coefficient goes to
            // the index after all ranks.
            coeffZList[ro[ClanMemberState.Rank.Member]] = currencyRewardCoeffZforMember;
            coeffZList[ro[ClanMemberState.Rank.Officer]] = currencyRewardCoeffZforOfficier;
            coeffZList[ro[ClanMemberState.Rank.ClanLeader]] = currencyRewardCoeffZforClanLeader;
            coeffZList[GetEmptyCellOrdinal()] = currencyRewardCoeffZforEmptyCell;
        }

        private float[] GetOfficerWeigths()
        {
            // Index 0 holds the 1-cell weight and index 4 the 5-cell weight, the reverse of the
            // order in which the fields are declared.
            return new[] { weightOfficer1Cell, weightOfficer2Cell, weightOfficer3Cell, weightOfficer4Cell, weightOfficer5Cell };
        }

        private float[] GetMemberWeigths()
        {
            return new[] { weightMember1Cell, weightMember2Cell, weightMember3Cell, weightMember4Cell, weightMember5Cell };
        }

        private float[] GetLeaderWeigths()
        {
            return new[] { weightClanLeader1Cell, weightClanLeader2Cell, weightClanLeader3Cell, weightClanLeader4Cell, weightClanLeader5Cell };
        }

        private void CacheRewardsWeight()
        {
            var ro = GetRankOrder();
            weightList[ro[ClanMemberState.Rank.Member]] = GetMemberWeigths();
            weightList[ro[ClanMemberState.Rank.Officer]] = GetOfficerWeigths();
            weightList[ro[ClanMemberState.Rank.ClanLeader]] = GetLeaderWeigths();
            // The empty-cell row has a single weight.
            weightList[GetEmptyCellOrdinal()] = new[] { weightEmptyCell };
        }

        public static int GetEmptyCellOrdinal()
        {
            return GetRankOrder().Count; //! Не работает как ожидалось, т.к. может быть изменена рекомендация порядка рангов с сервера.
        }

        public static int GetRankOrder(ClanMemberState.Rank rank)
        {
            return GetRankOrder()[rank];
        }

        /// <summary>
        /// Порядок ранков определяется значениями их перечислений. 
        /// При этом порядок: [0]-лидер->[1]-офицер->[2]-член
        /// </summary>
        public static Dictionary<ClanMemberState.Rank, int> GetRankOrder()
        {
            // Built on first use, then shared by every season and static caller without further
            // change.
            if (_rankOrderCache != null)
            {
                return _rankOrderCache;
            }

            _rankOrderCache = new Dictionary<ClanMemberState.Rank, int>();

            var values = Enum.GetValues(typeof(ClanMemberState.Rank));
            var ranks = values.OfType<ClanMemberState.Rank>().ToList();
            // Order follows numeric enum value, not declaration order. If ClanLeader were 0,
            // Officer 1 and Member 2, they would get indexes 0, 1 and 2, and the empty cell 3.
            ranks.Sort((a, b) => ((int)a).CompareTo((int)b));

            for (int i = 0; i < ranks.Count; i++)
            {
                var r = ranks[i];
                _rankOrderCache.Add(r, i);
            }

            return _rankOrderCache;
        }

        #endregion

        #region Logger

        /// <summary>
        /// Logger for this type, named through SetLoggerName.
        /// </summary>
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("ClanWarSeasonRef");
            }
        }

        #endregion
    }
}
