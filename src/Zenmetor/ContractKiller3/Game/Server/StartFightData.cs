/*
 * Data for starting a fight: the reward, the enemy trap levels keyed by string, and the activated
 * and deactivated traps.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class StartFightData
	{
        public RewardData reward;
        public Dictionary<string, int> enemyTrapsLevels;
		public List<string> activatedTraps; 
        public List<string> deactivatedTraps;
	}
}
