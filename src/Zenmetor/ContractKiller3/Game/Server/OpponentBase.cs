/*
 * Opponent base data: its unit set id and its upgrades, which stay null until set.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
	public class OpponentBase
	{
		public string UnitSetId;
		public UpgradesData Upgrades = null;
	}
}
