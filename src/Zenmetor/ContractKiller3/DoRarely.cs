using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Throttles work done from Update: DoEvery answers true at most once per period of real
	/// time. A new one answers true on its first call; after Reset the first period is waited out.
	/// </summary>
	public class DoRarely
	{
		private float _lastTime = float.NegativeInfinity;

		public void Reset()
		{
			_lastTime = Time.realtimeSinceStartup;
		}

		public bool DoEvery(float seconds)
		{
			float now = Time.realtimeSinceStartup;
			if (now - _lastTime < seconds)
			{
				return false;
			}
			_lastTime = now;
			return true;
		}
	}
}
