/*
 * Result of a defense: revenge and win flags, vp, the amounts stolen from vault and supply,
 * trophies, the drone and the activated traps.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class DefenseBody
	{
		public bool hadAttackedByRevenge;
		public bool hadWin;
		public int vp;
		public int tcVaultStolen;
		public int tcSupplyStolen;
		public int trophies;
		public string drone;
        public List<string> activatedTraps;
	}
}
