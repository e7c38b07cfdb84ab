/*
 * Declares EnemyPatrolNode, an EnemyNode subclass adding no members of its own.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.AI.Humanoid;

namespace Zenmetor.ContractKiller3
{
	public class EnemyPatrolNode : EnemyNode
	{
	}
}
