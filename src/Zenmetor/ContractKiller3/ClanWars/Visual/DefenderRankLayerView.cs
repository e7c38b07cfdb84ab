/*
 * Rank layer holding the defender name, power and rank icon slots.
 */
namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public class DefenderRankLayerView : RankLayerView
	{
		public LabelLocalization defenderName;
		public LabelLocalization defenderPower;
		public RankIcon rankIcon;
	}
}
