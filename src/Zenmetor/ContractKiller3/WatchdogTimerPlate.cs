using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Shows the time left until a watchdog item expires, counted on server time each frame.
	/// </summary>
	public class WatchdogTimerPlate : MonoBehaviour
	{
		public UITimer Timer;

		private WatchdogItem _item;

		public void Init(WatchdogItem item)
		{
			_item = item;
			Update();
		}

		void Update()
		{
			if (_item == null || Timer == null)
			{
				return;
			}
			TimeSpan left = _item.ExpirationTime - Env.serverTime.UtcNow;
			Timer.UpdateTimer(Math.Max(0, (int)left.TotalSeconds));
		}
	}
}
