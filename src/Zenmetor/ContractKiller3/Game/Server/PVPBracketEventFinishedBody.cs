/*
 * End-of-event body for a bracket event, adding the bracket id to the inherited leaderboard ranks.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class PVPBracketEventFinishedBody : PVPEventFinishedBody
	{
		public string bracketId;
	}
}
