using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Notification listing the war slots that have changed.
	/// </summary>
	[Serializable]
	public class ClanwarSlotsChangedBody
	{
		// list of available slots for current player
		public List<int> warSlots;
	}
}
