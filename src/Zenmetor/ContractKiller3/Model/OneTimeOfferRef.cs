/*
 * Segmented offer that ties a mission id and a store item id to a list of mission results and a
 * monetization filter. Each field is read through a Get_ accessor that passes the field to
 * GetOverrideOrDefault under its own name. Refresh turns the result strings and the has_monetized
 * text into enum values. MissionResultTypes and HasMonetized are only set once Refresh has run.
 */
namespace Zenmetor.ContractKiller3.Model
{
    using System;
    using System.Collections.Generic;
    using StringInterning;

    public class OneTimeOfferRef : SegmentatedEntityRef, ILocRef
    {
        public InternedString mission_id;
        public InternedString store_item_id;
        public string has_monetized;
        public List<string> mission_results;

        [LocalizableField] public string lid { get; set; }

        [LocalizableField] public string lid_title { get; set; }

        public InternedString Get_mission_id()
        {
            return GetOverrideOrDefault<InternedString>("mission_id", mission_id);
        }

        public InternedString Get_store_item_id()
        {
            return GetOverrideOrDefault<InternedString>("store_item_id", store_item_id);
        }

        public string Get_has_monetized()
        {
            return GetOverrideOrDefault<string>("has_monetized", has_monetized);
        }

        public string Get_lid()
        {
            return GetOverrideOrDefault<string>("lid", lid);
        }

        public string Get_lid_title()
        {
            return GetOverrideOrDefault<string>("lid_title", lid_title);
        }

        public List<string> Get_mission_results()
        {
            return GetOverrideOrDefault<List<string>>("mission_results", mission_results);
        }

        public List<MissionResultType> MissionResultTypes { get; private set; }

        public MonetizationType HasMonetized { get; private set; }

        public override void Refresh()
        {
            base.Refresh();
            // Reads through the accessors, so the enum values come from Get_mission_results and
            // Get_has_monetized rather than straight from the fields.
            MissionResultTypes = GetMissionResultTypes(Get_mission_results());
            HasMonetized = GetMonetizationType(Get_has_monetized());
        }

        private List<MissionResultType> GetMissionResultTypes(List<string> reasons)
        {
            var types = new List<MissionResultType>();
            if (reasons != null)
            {
                foreach (var reason in reasons)
                {
                    // The match ignores case, so any casing of a member name parses. An unknown
                    // name makes Enum.Parse throw, which ends the Refresh.
                    var result = (MissionResultType)Enum.Parse(typeof(MissionResultType), reason, true);
                    types.Add(result);
                }
            }
            // A null or empty list becomes the single value Any, so MissionResultTypes always has
            // at least one entry after Refresh.
            if (types.Count == 0)
            {
                types.Add(MissionResultType.Any);
            }

            return types;
        }

        private MonetizationType GetMonetizationType(string hasMonetized)
        {
            // Null or empty text maps to Any without parsing.
            if (string.IsNullOrEmpty(hasMonetized))
            {
                return MonetizationType.Any;
            }

            return (MonetizationType)EnumParseCache.Parse(typeof(MonetizationType), hasMonetized);
        }
    }
}
