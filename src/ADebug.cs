using UnityEngine;

/// <summary>
/// The game's own log calls, handed on to the engine's log.
/// </summary>
public static class ADebug
{
	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void LogError(object message)
	{
		Debug.LogError(message);
	}
}
