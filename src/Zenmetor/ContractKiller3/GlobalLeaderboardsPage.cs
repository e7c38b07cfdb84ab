/*
 * Fills the base leaderboard page with player rankings and adds a nickname search. The base page
 * calls GetLeaderboardsEntriesByRank and GetMyLeaderboards together when a refresh is due. Each
 * passes a base-class callback, and each callback counts down the pending-actions counter before
 * plates are built. Search is reached through the base OnSearchTap, which has already stored the
 * typed text in _searchingValue and cleared the field. The reply opens either a profile dialog or
 * a not-found warning.
 */
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Ranked leaderboards page.
    /// </summary>
    public class GlobalLeaderboardsPage : LeaderboardsPage
    {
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
            // Requests ranks 1 through _maxEntries for players; with _maxEntries of 50 that is the
            // top fifty, delivered to OnLeaderboardEntriesReceived.
            Env.telbeto.GetLeaderboardEntriesByRankRange(
                _id,
                1,
                _maxEntries,
                EntityType.PLAYER,
                OnLeaderboardEntriesReceived
            );
        }

        protected override void GetMyLeaderboards()
        {
            // Fetches the local player's entry on leaderboard _id; the base callback takes the
            // first returned entry as _myEntry.
            Env.telbeto.GetLeaderboardPlayerEntry(
                _id,
                OnLeaderboardMyEntryReceived
            );
        }

        protected override string GetDefaultSearchText()
        {
            return Strings.GetString("LID_SEARCH_PLAYER");
        }

        protected override void Search()
        {
            // Searches by nickname with a list holding only the stored search text, passing 1 and
            // the base SEARCHING_TIMEOUT of 60.
            Telbeto.Instance.SearchForPlayers(
                PlayerCredentialType.NICKNAME,
                new System.Collections.Generic.List<string>() { _searchingValue },
                1,
                OnSearchResponse,
                SEARCHING_TIMEOUT
            );
        }

        private void OnSearchResponse(SearchForPlayersMessage message)
        {
            // Only a completed reply with at least one player opens a profile, always for the
            // first player; an incomplete reply or an empty list falls to the warning.
            if (message.complete && message.response.players.Count > 0)
            {
                PlayerProfileDialog.Create(message.response.players[0]);
            }
            else
            {
                // The warning is formatted with the saved search text, because the input field was
                // already cleared before the search.
                string content = Strings.GetStringFormat("LID_PLAYER_WITH NICKNAME_NOT FOUND", _searchingValue);
                // The dialog gets an empty callback, so dismissing it triggers nothing further on
                // this page.
                GirlStandardDialog.Create(
                    Strings.GetString("LID_WARNING"),
                    content,
                    Strings.GetString("LID_OK"),
                    delegate() { },
                    string.Empty
                );
            }
        }

        /// <summary>
        /// Only delegates to the base handler, which stores the entry and counts down the pending
        /// replies.
        /// </summary>
        protected override void OnLeaderboardMyEntryReceived(GetLeaderboardEntriesMessage message)
        {
            base.OnLeaderboardMyEntryReceived(message);
        }
    }
}
