/*
 * Shows the endless-mode leaderboard. Start reads the leaderboard name from the endless-mode rules
 * and passes it to the base page together with the row prefab, the scroll view, the grid and the
 * callback stored by Init, then starts the update. ActionComplete hides the player's own row when
 * no entry came back for it. It also shows the status label once all actions are done and the list
 * is empty with no error shown.
 */
using System;
using UnityEngine;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3
{
public class EndlessModeLeaderboardsPage : LeaderboardsPage
{
	public UIScrollView scroll;
	public UIGrid grid;
	public int maxEntries;
	private Action<RankedLeaderboardEntry> _onPlayerRankReceived;

	/// <summary>
	/// Call this before Start, because Start hands the stored callback to the base Init.
	/// </summary>
	public void Init(Action<RankedLeaderboardEntry> onPlayerRankReceived)
	{
		_onPlayerRankReceived = onPlayerRankReceived;
	}

	private void Start()
	{
		string name = Env.play.rules.GetEndlessModeRules().GetEndlessModeLeaderboardName();
		Init(name, maxEntries, "GUI/Menu/Prefabs/Social/LeaderboardPlatePVPLanding",
			scroll, grid, _onPlayerRankReceived);
		UpdateLeaderBoards();
	}

	[ContextMenu("Emulate leaderboard")]
	protected override void EmulateLeaderBoard() { base.EmulateLeaderBoard(); }

	protected override void GetLeaderboardsEntriesByRank()
	{
		// Requests ranks 1 through _maxEntries for player entities.
		Env.telbeto.GetLeaderboardEntriesByRankRange(
			_id,
			1,
			_maxEntries,
			EntityType.PLAYER,
			OnLeaderboardEntriesReceived);
	}

	protected override void GetMyLeaderboards()
	{
		Env.telbeto.GetLeaderboardPlayerEntry(
			_id,
			OnLeaderboardMyEntryReceived);
	}

	protected override void ActionComplete()
	{
		base.ActionComplete();
		if (_myEntry == null && LowPlate != null) {
			LowPlate.gameObject.SetActive(false);
		}
		// The status label needs all of these: no actions left, the page visible in the hierarchy,
		// and no entries received.
		if (_actionsToDo <= 0 && gameObject.activeInHierarchy) {
			if (_allEntries == null || _allEntries.Count == 0) {
				if (statusLabel != null && !errorPlate.activeSelf) {
					statusLabel.gameObject.SetActive(true);
				}
			}
		}
	}
}
}
