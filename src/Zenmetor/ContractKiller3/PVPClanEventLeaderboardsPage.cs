/*
 * Event leaderboard that lists top players but fetches the local player's clan entry as "my" entry
 * and records that clan's rank for analytics. It keeps the parent page's sync before each update.
 */
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Ranked leaderboards page.
    /// </summary>
    public class PVPClanEventLeaderboardsPage : PVPEventLeaderboardsPage
    {
        protected override void GetLeaderboardsEntriesByRank()
        {
            Env.telbeto.GetLeaderboardEntriesByRankRange(_id, 1, _maxEntries, EntityType.PLAYER, OnLeaderboardEntriesReceived);
        }

        protected override void GetMyLeaderboards()
        {
            // Outside a clan no request is sent: rank 0 is recorded, the entry cleared, and
            // ActionComplete called directly so the pending counter still reaches zero.
            if (Env.clan.rules.IsInClan())
            {
                Env.telbeto.GetLeaderboardClanEntry(_id, Env.clan.rules.GetClanName(), OnLeaderboardMyEntryReceived);
            }
            else
            {
                Analytics.Calculator.SaveClanEventRank(0);
                _myEntry = null;
                ActionComplete();
            }
        }

        protected override void OnLeaderboardMyEntryReceived(GetLeaderboardEntriesMessage message)
        {
            base.OnLeaderboardMyEntryReceived(message);

            if (message.succeeded)
            {
                int rank = 0;
                // A successful reply with no entries records rank 0; a failed reply records
                // nothing.
                if (message.response.entries.Count > 0)
                {
                    rank = (int)message.response.entries[0].entryValueRank;
                }

                Analytics.Calculator.SaveClanEventRank(rank);
            }
        }
    }
}
