/*
 * Serializable log of fight records; the list starts empty so entries can be appended.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[System.Serializable]
	public class ClanWarsFightsLog
	{
		public List<ClanWarsFight> fights = new List<ClanWarsFight>();
	}
}
