/*
 * Spawns on the inspector node list, passing the action's ability and elite flags to
 * Spawner.Create.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;

namespace SS
{
	public class Action_SpawnEnemiesByTypeOnNodesFull : Action_SpawnEnemiesByTypeOnNodes
	{
		public bool canUseAbility;
		public bool elite;
		
		public Action_SpawnEnemiesByTypeOnNodesFull() {}

		protected override void Spawn(List<string> enemyTypes, List<EnemySpawnNode> spawnNodes)
		{
            Zenmetor.ContractKiller3.Room room = spawnNodes.Count > 0 ? spawnNodes[0].ParentRoom.GetComponent<Zenmetor.ContractKiller3.Room>() : null;

			// canUseAbility and elite are passed straight through, and the action's own Room is
			// used.
			Spawner.Create(enemyTypes,
				spawnNodes,
				Room,
				SpawnInWarState,
				canUseAbility,
				elite);
		}
	}
}
