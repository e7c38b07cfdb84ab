namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The game's random numbers come from UnityEngine.Random; Init seeds it from the clock when a
	/// mission loads, so two missions do not play one sequence.
	/// </summary>
	public static class Rand
	{
		public static void Init()
		{
			UnityEngine.Random.seed = System.Environment.TickCount;
		}
	}
}
