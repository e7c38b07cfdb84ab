/*
 * Serializable pair of a bot's id and its power as a 64-bit number.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class BotData
	{
		public string botId;
		public long botPower;
	}
}
