/*
 * Serializable body carrying the ClanMemberState of one clan member.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class ChangedClanMemberStateBody
	{
		public ClanMemberState member;
	}
}
