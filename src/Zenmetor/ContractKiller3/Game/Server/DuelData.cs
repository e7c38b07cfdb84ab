/*
 * Duel setup: the opponent, an optional revenge mail, the opponent's room set, a tc reward and
 * each side's stakes.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class DuelData
	{
		public string opponentId;
		public string revengeMailId;
        public string opponentRoomSetId;
        public int tcReward;
		public DuelResultData resultSelf;
		public DuelResultData resultOpponent;
	}
}
