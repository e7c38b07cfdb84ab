using System;
using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Coroutines the AI states and thrown objects start on their runner.
	/// </summary>
	public static class CoroutineUtils
	{
		/// <summary>
		/// Waits the given game time, then calls the action once.
		/// </summary>
		public static IEnumerator WaitFor(float seconds, Action onDone)
		{
			yield return new WaitForSeconds(seconds);
			if (onDone != null)
				onDone();
		}
	}
}
