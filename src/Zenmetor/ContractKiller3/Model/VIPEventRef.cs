/*
 * Timed event with localized text, a start date, a duration, an unlocking mission, an autorun
 * flag, a priority, and reward tiers. Caching resolves reward_ids into rewards sorted by hc_goal.
 * The Get_ accessors read each field through GetOverrideOrDefault under the field's own name.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zenmetor.ContractKiller3.Model
{
    using System;
    using StringInterning;

    public class VIPEventRef : EntityRef, ILocRef, IOverridableRef
    {
        public DateTime begin_date_utc;
        public int duration_hours;
        public string available_after_mission;
        public bool autorun;
        public int priority;
        
        /// <summary>
        /// Replaced by the sorted rewards when CacheReference runs.
        /// </summary>
        public List<VIPEventRewardRef> rewards = new List<VIPEventRewardRef>();
        public List<StringInterning.InternedString> reward_ids;

        [LocalizableField] public string lid { get; set; }

        public string Get_lid()
        {
            return GetOverrideOrDefault<string>("lid", lid);
        }

        public DateTime Get_begin_date_utc()
        {
            return GetOverrideOrDefault<DateTime>("begin_date_utc", begin_date_utc);
        }

        public int Get_duration_hours()
        {
            return GetOverrideOrDefault<int>("duration_hours", duration_hours);
        }

        public string Get_available_after_mission()
        {
            return GetOverrideOrDefault<string>("available_after_mission", available_after_mission);
        }

        public bool Get_autorun()
        {
            return GetOverrideOrDefault<bool>("autorun", autorun);
        }

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);

            var vipEventRewardsDict = iReference.GetRefDict<VIPEventRewardRef>();

            // reward_ids must not be null, and every id must exist in the reward dictionary, or
            // the indexer throws KeyNotFoundException. OrderBy is stable, so rewards with equal
            // hc_goal keep their id order. Ascending order puts the smallest goal first.
            rewards = (from id in reward_ids
                    select (VIPEventRewardRef) vipEventRewardsDict[id]).OrderBy(v => v.hc_goal)
                .ToList();
        }

        public void Refresh()
        {
        }

        public int Get_priority()
        {
            return GetOverrideOrDefault("priority", priority);
        }
    }
}
