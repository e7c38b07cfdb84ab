/*
 * Serializable attack payload carrying reward data, a bot id and the ids of activated traps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class AttackBody
	{
		public RewardData data;
		public string botId;
		public List<string> activatedTraps;
	}
}
