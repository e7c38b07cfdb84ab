/*
 * Static helpers for the Facebook login and invite rewards. They check whether a reward item is
 * configured, decide whether a given login id should be rewarded, grant the item through
 * StoreRules, and keep the list of ids already seen in the game state. Granting and storing are
 * separate calls: ShouldGiveRewardForFBLogin stays true for an id until StoreFacebookID adds it.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public static class PlayRulesFacebook
    {
        #region LOGGER
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("GlobalLogger.PlayRulesFacebook");
            }
        }
        #endregion

        public static bool IsRewardDefined(PlayRules rules)
        {
            return !string.IsNullOrEmpty(RefUtils.GetString(rules.reference, "facebook_login_reward"));
        }

        public static bool ShouldGiveRewardForFBLogin(PlayRules rules, string fbID)
        {
            // The checks short-circuit in this order: a null or empty id, a missing game state, an
            // id already stored, or no reward item. Each returns false before the next check runs.
            return !string.IsNullOrEmpty(fbID) && rules.gameState != null && !rules.gameState.facebookIDs.Contains(fbID) && GetLoginReward(rules) != null;
        }

        public static bool CanInviteFriends(PlayRules rules)
        {
            return (GetInviteReward(rules) != null);
        }

        public static StoreItemRef GetLoginReward(PlayRules rules)
        {
            return rules.FindStoreItemRefByCommonRefId("facebook_login_reward");
        }

        public static StoreItemRef GetInviteReward(PlayRules rules)
        {
            return rules.FindStoreItemRefByCommonRefId("facebook_invite_reward");
        }

        public static bool GiveFacebookReward(StoreRules rules, StoreItemRef fbRewardItem, EventSource eSource)
        {
            if (fbRewardItem != null)
            {
                rules.AddStoreItemGeneric(fbRewardItem, false, true, eSource);
                return true;
            }
            return false;
        }

        public static void StoreFacebookID(PlayRules rules, string fbID)
        {
            // IndexOf guards against duplicates, so storing the same id twice leaves a single
            // entry.
            int tIndex = rules.gameState.facebookIDs.IndexOf(fbID);
            if (tIndex < 0)
            {
                rules.gameState.facebookIDs.Add(fbID);
            }
        }

        public static void ResetFacebook(PlayRules rules)
        {
            rules.gameState.facebookIDs.Clear();
        }
    }
}
