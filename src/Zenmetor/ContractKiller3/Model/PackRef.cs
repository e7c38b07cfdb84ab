/*
 * Content pack record; caching parses the flags string into key/value pairs, the localization
 * checks read those pairs, and size asks the DLC environment.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class PackRef : EntityRef
    {
        public string flags;

        private Dictionary<string, string> _flags = new Dictionary<string, string>();
        public bool can_be_unloaded_after_load;

        private const string PAIRS_SEPARATOR = ";";
        private const string PAIR_SEPARATOR = "=";

        private const string LOCALIZATION_FLAG = "loc";
        private const string LOCALE_SEPARATOR = ",";

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);

            // Null flags leave the dictionary empty, so IsLocalization returns false.
            if (flags != null)
            {
                ParseFlags();
            }
        }

        public int size
        {
            get { return Env.dlc.dlc.GetPackSize(id); }
        }

        public bool IsLocalization()
        {
            return _flags.ContainsKey(LOCALIZATION_FLAG);
        }

        public bool ContainsLocale(string locale)
        {
            if (IsLocalization())
            {
                // The loc value is a comma list, so for "loc=en,fr" ContainsLocale("fr") is true;
                // matches are exact and case-sensitive.
                string[] locales = _flags[LOCALIZATION_FLAG].Split(new[] { LOCALE_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string sysLocale in locales)
                {
                    if (sysLocale == locale) return true;
                }
            }

            return false; 
        }

        private void ParseFlags()
        {
            // Flags such as "loc=en,fr;x=1" split on ';' into pairs, and empty pieces are dropped.
            string[] pairs = flags.Split(new[] { PAIRS_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string pair in pairs)
            {
                ParsePair(pair);
            }
        }

        private void ParsePair(string pair)
        {
            string[] args = pair.Split(new[] { PAIR_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
            // A later duplicate key overwrites an earlier one, and a pair without '=' yields a
            // single element, so reading args[1] throws.
            _flags[args[0]] = args[1];
        }
    }
}
