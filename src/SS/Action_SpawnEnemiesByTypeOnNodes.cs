/*
 * Supplies a spawn node list set in the inspector and keeps the base class's default spawning.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace SS
{
	public class Action_SpawnEnemiesByTypeOnNodes : Action_SpawnEnemiesByType
	{
		public List<EnemySpawnNode> SpawnNodes = new List<EnemySpawnNode>();
		
		public Action_SpawnEnemiesByTypeOnNodes() {}
		
		public override List<EnemySpawnNode> GetSpawnNodes()
		{
			return SpawnNodes;
		}
	}
}
