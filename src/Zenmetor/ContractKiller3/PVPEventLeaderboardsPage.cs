/*
 * Leaderboard page for timed PVP events that syncs leaderboard state with the server before each
 * refresh. It requests the top players and the local player's entry. The player's rank is recorded
 * for analytics according to the event type given by SetEventType. That type is read when the
 * player's entry arrives, so it must be set by then to reach the intended branch.
 */
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Ranked leaderboards page.
    /// </summary>
    public class PVPEventLeaderboardsPage : LeaderboardsPage
    {
        private EventType _eventType;

        public void SetEventType(EventType evtType)
        {
            this._eventType = evtType;
        }

        /// <summary>
        /// Makes UpdateLeaderBoards wait for Env.leaderboards.SyncIfNeeded before deciding whether
        /// to request.
        /// </summary>
        protected override bool NeedSyncWithServerBeforeUpdate()
        {
            return true;
        }

        /// <summary>
        /// Redeclares the inspector context-menu entry on this type and only delegates to the base
        /// emulation.
        /// </summary>
        [UnityEngine.ContextMenu("Emulate leaderboard")]
        protected override void EmulateLeaderBoard()
        {
            base.EmulateLeaderBoard();
        }

        protected override void GetLeaderboardsEntriesByRank()
        {
            Env.telbeto.GetLeaderboardEntriesByRankRange(_id, 1, _maxEntries, EntityType.PLAYER, OnLeaderboardEntriesReceived);
        }

        protected override void GetMyLeaderboards()
        {
            Env.telbeto.GetLeaderboardPlayerEntry(_id, OnLeaderboardMyEntryReceived);
        }

        protected override void OnLeaderboardMyEntryReceived(GetLeaderboardEntriesMessage message)
        {
            base.OnLeaderboardMyEntryReceived(message);

            if (message.succeeded)
            {
                int rank = 0;
                if (message.response.entries.Count > 0)
                {
                    // Rank stays 0 when the successful reply has no entry.
                    rank = (int)message.response.entries[0].entryValueRank;
                }
                // Only bracket and global PVP events record a rank; other types record nothing.
                switch (_eventType)
                {
                    case EventType.PVPBracketEvent:
                        Analytics.Calculator.SaveBracketEventRank(rank);
                        break;
                    case EventType.PVPEvent:
                        Analytics.Calculator.SaveGlobalEventRank(rank);
                        break;
                    default:
                        break;
                }                
            }
        }

        /// <summary>
        /// Bracket entries qualify only with at least the reference's qualification points; other
        /// event types always qualify.
        /// </summary>
        private bool IsQualified(RankedLeaderboardEntry entry)
        {
            bool result = true;
            if (_eventType == EventType.PVPBracketEvent)
            {
                result = entry.value >= RefUtils.GetInt(Env.play.reference, "qualification_pvp_bracketed_event_points");
            }
            return result;
        }
    }
}
