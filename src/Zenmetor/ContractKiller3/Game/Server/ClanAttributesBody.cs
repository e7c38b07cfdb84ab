/*
 * Serializable body carrying a new ClanState for the clan.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class ClanAttributesBody
	{
		public ClanState newClanState;
	}
}
