using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Shorthands on a reference for its common values and for the rows of an upgrade set.
    /// </summary>
    public static class ReferenceExtensions
    {
        public static string GetString(this IReference reference, string id) { return RefUtils.GetString(reference, id); }
        public static string GetStringOrDefault(this IReference reference, string id, string defaultValue) { return RefUtils.GetStringOrDefault(reference, id, defaultValue); }
        public static int GetInt(this IReference reference, string id) { return RefUtils.GetInt(reference, id); }
        public static int GetIntOrDefault(this IReference reference, string id, int defaultValue) { return RefUtils.GetIntOrDefault(reference, id, defaultValue); }
        public static float GetFloat(this IReference reference, string id) { return RefUtils.GetFloat(reference, id); }
        public static bool GetBoolOrDefault(this IReference reference, string id, bool defaultValue) { return RefUtils.GetBoolOrDefault(reference, id, defaultValue); }

        /// <summary>
        /// The upgrade rows of an upgrade set (upgrade type to upgrade id), skipping ids the
        /// reference lacks.
        /// </summary>
        public static List<T> GetUpgradesRef<T>(this IReference reference, Dictionary<UpgradeType, string> upgrades) where T : UpgradeRef
        {
            var result = new List<T>();
            if (upgrades == null)
                return result;
            foreach (var upgradeId in upgrades.Values)
            {
                T upgrade = string.IsNullOrEmpty(upgradeId) ? null : reference.Find<T>((InternedString) upgradeId);
                if (upgrade != null)
                    result.Add(upgrade);
            }
            return result;
        }
    }
}
