/*
 * A leaderboard page for clan seasons built on LeaderboardsPage. It overrides how the ranked
 * entries and the player's own entry are fetched, and how each plate is set up. The own entry is
 * looked up by clan name. When the player is in no clan, it is set to null and the step completes
 * at once so the base flow goes on.
 */
using Zenmetor.ContractKiller3.Game.Server;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3
{
    public class ClanSeasonLeaderboardsPage : LeaderboardsPage
    {
        [UnityEngine.ContextMenu("Emulate leaderboard")]
        protected override void EmulateLeaderBoard()
        {
            base.EmulateLeaderBoard();
        }

        protected override void GetLeaderboardsEntriesByRank()
        {
            // Requests ranks 1 through _maxEntries of board _id.
            Env.telbeto.GetLeaderboardEntriesByRankRange(_id, 1, _maxEntries, EntityType.PLAYER, OnLeaderboardEntriesReceived);
        }

        protected override void GetMyLeaderboards()
        {
            if (Env.clan.rules.IsInClan())
            {
                Env.telbeto.GetLeaderboardClanEntry(_id, Env.clan.rules.GetClanName(), OnLeaderboardMyEntryReceived);
            }
            else
            {
                _myEntry = null;
                // No request is made here, so ActionComplete is called directly to finish this
                // step with an empty own entry.
                ActionComplete();
            }
        }

        protected override void InitLeaderboardPlate(LeaderboardPlate plate, RankedLeaderboardEntry entry, UIScrollView scrollView, bool isMine, string theme)
        {
            if (plate != null)
            {
                // A null plate is skipped. Otherwise both boolean options passed to Init are set
                // to true.
                plate.Init(entry, true, scrollView, isMine, true, theme);
            }
        }

        protected override bool NeedSyncWithServerBeforeUpdate()
        {
            return true;
        }
    }
}
