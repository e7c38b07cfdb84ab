using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Reads common values (CommonRef rows) by id, parses converted lists and finds IAP rows.
    /// </summary>
    public static class RefUtils
    {
        private const char PAIRS_SEPARATOR = ',';
        private const char PAIR_SEPARATOR = '-';
        private static readonly char[] HumanListSeparators = { ',', ';' };

        public static string GetString(this IReference reference, string id) { return Get<string>(reference, id); }
        public static int GetInt(this IReference reference, string id) { return Get<int>(reference, id); }
        public static long GetLong(this IReference reference, string id) { return Get<long>(reference, id); }
        public static float GetFloat(this IReference reference, string id) { return Get<float>(reference, id); }
        public static bool GetBool(this IReference reference, string id) { return Get<bool>(reference, id); }

        public static string GetStringOrDefault(this IReference reference, string id, string defaultValue) { return GetOrDefault(reference, id, defaultValue); }
        public static int GetIntOrDefault(this IReference reference, string id, int defaultValue) { return GetOrDefault(reference, id, defaultValue); }
        public static long GetLongOrDefault(this IReference reference, string id, long defaultValue) { return GetOrDefault(reference, id, defaultValue); }
        public static float GetFloatOrDefault(this IReference reference, string id, float defaultValue) { return GetOrDefault(reference, id, defaultValue); }
        public static bool GetBoolOrDefault(this IReference reference, string id, bool defaultValue) { return GetOrDefault(reference, id, defaultValue); }

        public static List<string> GetListOfString(this IReference reference, string id) { return Get<List<string>>(reference, id); }
        public static List<int> GetListOfInt(this IReference reference, string id) { return Get<List<int>>(reference, id); }
        public static List<float> GetListOfFloat(this IReference reference, string id) { return Get<List<float>>(reference, id); }

        /// <summary>
        /// A common value that the reference lacks reads as default(T). It is read anew as T: the
        /// reference keeps one typed value an id, which another caller may read as another type.
        /// </summary>
        private static T Get<T>(IReference reference, string id)
        {
            return new CommonValue<T>((InternedString) id, reference, default(T)).Get();
        }

        private static T GetOrDefault<T>(IReference reference, string id, T defaultValue)
        {
            return reference.Find<CommonRef>((InternedString) id) == null ? defaultValue : Get<T>(reference, id);
        }

        /// <summary>
        /// Parses "a-1,b-2,a-3,b-4" into two T with fields a and b. Each pair is split at its first
        /// '-'; a field that the current item already has starts the next item.
        /// </summary>
        public static List<T> ReadAll<T>(this string convertedList) where T : new()
        {
            var result = new List<T>();
            if (string.IsNullOrEmpty(convertedList))
                return result;

            var type = typeof(T);
            var seen = new HashSet<string>();
            T current = default(T);
            foreach (var pair in convertedList.Split(PAIRS_SEPARATOR))
            {
                int at = pair.IndexOf(PAIR_SEPARATOR);
                if (at <= 0)
                    continue;

                string name = pair.Substring(0, at).Trim();
                string value = pair.Substring(at + 1);
                if (result.Count == 0 || seen.Contains(name))
                {
                    current = new T();
                    result.Add(current);
                    seen.Clear();
                }
                seen.Add(name);

                FieldInfo field = type.GetField(name);
                if (field != null)
                {
                    field.SetValue(current, AttributeValueReader.Read(field.FieldType, value));
                    continue;
                }
                PropertyInfo property = type.GetProperty(name);
                if (property == null)
                    throw new Exception(string.Format("Invalid converted list field \"{0}\" for {1}", name, type.Name));
                property.SetValue(current, AttributeValueReader.Read(property.PropertyType, value), null);
            }
            return result;
        }

        /// <summary>
        /// Splits a list written for people ("1, 2; 3") into its trimmed, non-empty items.
        /// </summary>
        public static string[] HumanListToArray(string list)
        {
            if (string.IsNullOrEmpty(list))
                return new string[0];
            return list.Split(HumanListSeparators).Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
        }

        public static UpgradeRef GetUpgradeByType(IReference reference, UpgradeType type, Dictionary<UpgradeType, string> upgrades)
        {
            string upgradeId;
            if (upgrades == null || !upgrades.TryGetValue(type, out upgradeId) || string.IsNullOrEmpty(upgradeId))
                return null;
            return reference.Find<UpgradeRef>((InternedString) upgradeId);
        }

        /// <summary>
        /// Prefab of a drone of the given appearance tag for a navmesh, picked at random among the
        /// appearances of that tag made for the navmesh or for any; null when there is none.
        /// </summary>
        public static string GetDronePrefabForSetting(string appearanceTag, string navmeshId, IReference reference)
        {
            var appearance = reference.GetAll<DroneAppearanceRef>()
                .FindAll(a => a.enemy_appearance_tag == appearanceTag && (string.IsNullOrEmpty(a.navmesh_id) || a.navmesh_id == navmeshId))
                .GetRandom();
            return appearance == null ? null : appearance.prefab_id;
        }

        /// <summary>
        /// Sentry guns take their prefab from the same appearance rows as drones, by tag.
        /// </summary>
        public static string GetSentryGunPrefabForSetting(string appearanceTag, string navmeshId, IReference reference)
        {
            return GetDronePrefabForSetting(appearanceTag, navmeshId, reference);
        }

        public static bool IsIAPAvailableForPlatform(IAPRef iap, PlatformType platform)
        {
            return iap.platforms == null || iap.platforms.Count == 0 || iap.platforms.Contains(platform);
        }

        public static List<IAPRef> FindAllIAPRefsByPlatform(IReference reference, PlatformType platform)
        {
            return reference.GetAll<IAPRef>().FindAll(iap => IsIAPAvailableForPlatform(iap, platform));
        }

        public static IAPRef FindIAPRefByPlatform(IReference reference, string productId, PlatformType platform)
        {
            return reference.GetAll<IAPRef>().Find(iap => iap.Get_product_id() == productId && IsIAPAvailableForPlatform(iap, platform));
        }
    }
}
