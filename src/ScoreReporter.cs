/// <summary>
/// Sends the current PvP win points to the Android games-service leaderboard named by the
/// configured leaderboard reference.
/// </summary>
public static class ScoreReporter
{
	public static void ReportScore()
	{
		ASocial_Wrapper.Instance.AndroidGameServices.UpdateLeaderboardProgress(
			Env.ids.leaderboardReferenceName,
			Env.play.rules.gameState.pvpWinPoints
		);
	}

	static void OnScoreReported(bool success)
	{
		if (success)
		{
		}
	}
}
