/*
 * Clan leaderboard page built on the shared leaderboard base. The top list is fetched by rank
 * range and the own row by the current clan's name. Search opens a clan overview for the typed
 * text. For a player without a clan, the own entry is cleared and the step is reported finished
 * without a request.
 */
using UnityEngine;
using zenmetor.Telbeto;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
public class GlobalClanLeaderboardsPage : LeaderboardsPage
{
	[ContextMenu("Emulate leaderboard")]
	protected override void EmulateLeaderBoard() { base.EmulateLeaderBoard(); }

	protected override void GetLeaderboardsEntriesByRank()
	{
		Env.telbeto.GetLeaderboardEntriesByRankRange(
			_id,
			1,
			_maxEntries,
			EntityType.PLAYER,
			OnLeaderboardEntriesReceived );
	}

	protected override void GetMyLeaderboards()
	{
		if (Env.clan.rules.IsInClan())
		{
			Env.telbeto.GetLeaderboardClanEntry(
				_id,
				Env.clan.rules.GetClanName(),
				OnLeaderboardMyEntryReceived );
		}
		else
		{
			_myEntry = null;
			// ActionComplete is still called, so the page finishes its update even though nothing
			// was requested.
			ActionComplete();
		}
	}

    protected override void InitLeaderboardPlate(LeaderboardPlate plate, RankedLeaderboardEntry entry, UIScrollView scrollView, bool isMine, string theme)
    {
        if (plate != null)
        {
            plate.Init(entry, true, scrollView, isMine, true, theme);
		}
	}

	protected override string GetDefaultSearchText()
	{
		return Strings.GetString("LID_SEARCH_CLAN");
	}

	protected override void Search()
	{
		ClanOverviewDialog.Create(_searchingValue);
	}

	protected override int GetMinNameLength()
	{
		// The search needs at least as many characters as the shortest allowed clan name.
		return Env.play.rules.consts.ClanNameLengthMin;
	}
}
}
