/*
 * Picks the global chat channel a player joins for a locale, and tells whether a name belongs to
 * that channel family, reading the prefix and channel counts from reference parameters. The
 * per-locale counts come from one "locale=count;locale=count" string. If the locale has no entry
 * there, the default count is used instead. The player id hash is then bucketed into 1..count and
 * formatted as prefix_locale_id.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public static class ChatRules
    {
        private const string PAIRS_SEPARATOR = ";";
        private const string PAIR_SEPARATOR = "=";

        private const string NAME_PREFIX_PARAM = "global_chat_channel_name_prefix";
        private const string DEFAULT_CHANNELS_PARAM = "global_chat_default_channels_for_locale";
        private const string CHANNELS_PER_LOCALE_PARAM = "global_chat_channels_per_locale";

        public static string GetGlobalChatChannelName(IReference reference, string locale, string playerId)
        {
            // A locale that is absent from the parameter string yields 0, which selects the
            // default count below.
            var channelsCount = GetChannelsCountForLocale(reference, locale);
            
            if (channelsCount == 0)
            {
                channelsCount = GetDefaultChannelsCount(reference);
            }

            // Ids run from 1 to channelsCount. For example, a hash of -7 with 3 channels gives Abs
            // 7, 7 % 3 = 1, so channel 2.
            var channelId = 1 + (int)(Mathf.Abs((float)playerId.GetHashCode()) % channelsCount);

            return ConstructChannelName(reference, locale, channelId);
        }

        public static bool IsGlobalChatChannelName(IReference reference, string name)
        {
            // Any name that begins with the configured prefix counts, whatever follows it.
            return name.StartsWith(RefUtils.GetString(reference, NAME_PREFIX_PARAM));
        }

        private static int GetChannelsCountForLocale(IReference reference, string locale)
        {
            var channelsCount = 0;
            var channelsPerLocale = RefUtils.GetString(reference, CHANNELS_PER_LOCALE_PARAM);
            // RemoveEmptyEntries lets a trailing or doubled ";" pass without producing an empty
            // pair.
            var pairs = channelsPerLocale.Split(new[] { PAIRS_SEPARATOR }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (var pair in pairs)
            {
                var keyValue = pair.Split(new[] { PAIR_SEPARATOR }, System.StringSplitOptions.RemoveEmptyEntries);
                // The first pair whose key equals the locale wins, and the loop stops there.
                if (keyValue[0] == locale)
                {
                    // int.Parse throws if the value after "=" is not a whole number.
                    channelsCount = int.Parse(keyValue[1]);
                    break;
                }
            }
            return channelsCount;
        }

        private static int GetDefaultChannelsCount(IReference reference)
        {
            return RefUtils.GetInt(reference, DEFAULT_CHANNELS_PARAM);
        }

        private static string ConstructChannelName(IReference reference, string locale, int channelId)
        {
            var prefix = RefUtils.GetString(reference, NAME_PREFIX_PARAM);
            return string.Format("{0}_{1}_{2}", prefix, locale, channelId);
        }
    }
}
