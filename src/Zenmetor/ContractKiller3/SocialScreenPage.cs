/*
 * A page of the social screen whose page name is the name of its configured page type, so
 * Leaderboard gives "Leaderboard".
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class SocialScreenPage : ScreenPage
    {
        public enum PageType : int
        {
            BattleLog, Leaderboard, ClanLeaderboard, ChallengeLog, ClanWarLog
        }

        public PageType TypeOfPage;

        public override string GetPageName()
        {
            return TypeOfPage.ToString();
        }
    }
}
