/*
 * Declares EnemyPathNode, an EnemyNode subclass adding no members of its own.
 */
namespace Zenmetor.ContractKiller3
{
	public class EnemyPathNode : EnemyNode
	{
	}
}
