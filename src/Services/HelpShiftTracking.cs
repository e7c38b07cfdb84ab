namespace Services
{
	/// <summary>
	/// Leaves the player's answers to the game's prompts on the support desk's trail.
	/// </summary>
	public static class HelpShiftTracking
	{
		public static void OnRatedOrDenied(bool denied)
		{
			if (Env.helpShift != null)
			{
				Env.helpShift.LeaveBreadCrumb(denied ? "Rate the game: denied" : "Rate the game: rated");
			}
		}
	}
}
