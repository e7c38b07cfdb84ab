using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action later on the player loop: after some seconds, some frames, or a list of yield
/// instructions. One hidden object, kept across level loads, runs the waits as coroutines.
/// </summary>
public class DelayedCall : MonoBehaviour
{
	private static DelayedCall _instance;

	private static DelayedCall Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("DelayedCall");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<DelayedCall>();
			}
			return _instance;
		}
	}

	public static void ExecuteAfterSeconds(Action action, float seconds)
	{
		Execute(new WaitForSeconds(seconds), action);
	}

	public static void ExecuteOnNextFrame(Action action)
	{
		ExecuteAfterFrames(action, 1);
	}

	public static void ExecuteAfterFrames(Action action, int frames)
	{
		Instance.StartCoroutine(AfterFrames(action, frames));
	}

	public static void Execute(YieldInstruction waiter, Action action)
	{
		Execute(new YieldInstruction[] { waiter }, action);
	}

	public static void Execute(YieldInstruction[] waiters, Action action)
	{
		Instance.StartCoroutine(AfterWaiters(waiters, action));
	}

	private static IEnumerator AfterFrames(Action action, int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			yield return null;
		}
		action();
	}

	private static IEnumerator AfterWaiters(YieldInstruction[] waiters, Action action)
	{
		foreach (YieldInstruction waiter in waiters)
		{
			yield return waiter;
		}
		action();
	}
}
