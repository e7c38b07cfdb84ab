/*
 * Duel stakes for one side: victory points, experience, event rating, and vault and supply
 * rewards, each given separately for a win and a loss.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class DuelResultData
	{
		public int victoryPointsOnWin;
		public int victoryPointsOnLose;
		public int experienceLose;
		public int experienceWin;
		public int eventRatingRewardWin;
		public int eventRatingRewardLose;
        public long tcVaultRewardWin;
        public long tcVaultRewardLose;
        public long tcSupplyRewardWin;
		public long tcSupplyRewardLose;
	}
}
