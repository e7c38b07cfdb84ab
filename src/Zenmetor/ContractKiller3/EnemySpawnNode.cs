/*
 * Enemy node adding a public delay value and a text list of enemy classes.
 */
namespace Zenmetor.ContractKiller3
{
	public class EnemySpawnNode : EnemyNode
	{
		public float Delay;
		public string EnemyClassesList;
	}
}
