using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Writes the game's messages to the engine's log, formatted as string.Format does.
	/// </summary>
	public static class Log
	{
		public static void Error(string format, params object[] args)
		{
			Debug.LogError(string.Format(format, args));
		}
	}
}
