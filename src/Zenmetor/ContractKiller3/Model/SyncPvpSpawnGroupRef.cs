/*
 * Parses a room's spawn group table from text into a map from each group to the groups opposed to
 * it.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class SyncPvpSpawnGroupRef : EntityRef
    {
        public string room;
        public string groupToOpposedGroups;

        private readonly Dictionary<string, string[]> _groupToOpposedGroups = new Dictionary<string, string[]>();

        public Dictionary<string, string[]> GroupToOpposedGroups
        { get { return _groupToOpposedGroups; } }

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);

            // A null groupToOpposedGroups throws here, so the text is required.
            var groupsToOpposedGroups = groupToOpposedGroups.Split('|');

            foreach (var groupToOpposedGroup in groupsToOpposedGroups)
            {
                var group = groupToOpposedGroup.Split(':');
                // Entries are group:opposed,opposed, separated by '|'. "A:B,C|B:A" gives A→[B,C]
                // and B→[A]. An entry without ':' throws.
                var opposedGroups = group[1].Split(',');
                // A repeated group name throws, as does caching twice, because the map is never
                // cleared.
                _groupToOpposedGroups.Add(group[0], opposedGroups);
            }
        }
    }
}
