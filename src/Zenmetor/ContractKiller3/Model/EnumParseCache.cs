/*
 * Parses enum names without regard to case and remembers each result by enum type and by the exact
 * input text, so repeated reads of the same reference string skip Enum.Parse.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Parses enum names from reference text, keeping each parsed value per type and text.
    /// </summary>
    public static class EnumParseCache
    {
        /// <summary>
        /// The outer key is the enum type and the inner key is the raw text as given; this one
        /// static map is shared by every caller.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<string, object>> _cache = new Dictionary<Type, Dictionary<string, object>>();

        public static object Parse(Type enumType, string value)
        {
            Dictionary<string, object> values;
            if (!_cache.TryGetValue(enumType, out values))
            {
                values = new Dictionary<string, object>();
                _cache.Add(enumType, values);
            }

            object result;
            if (!values.TryGetValue(value, out result))
            {
                // The cache key is the untrimmed text, so " Foo" and "Foo" become two entries with
                // the same value, and "foo" parses to the Foo member too; text that names no
                // member throws here and nothing is cached.
                result = Enum.Parse(enumType, value.Trim(), true);
                values.Add(value, result);
            }
            return result;
        }
    }
}
