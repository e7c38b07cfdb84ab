/*
 * Serializable body naming the old and new defender ids for one base cell Coord.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class ClanBaseAssignDefenderBody
	{
		public string oldDefenderId;
		public string newDefenderId;
		public Coord coord;
	}
}
