/*
 * Takes spawn nodes from wherever the protagonist currently stands, so the same action spawns
 * differently at each player node.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace SS
{
	public class Action_SpawnEnemiesByTypeOnPlayer : Action_SpawnEnemiesByType
	{
		public Action_SpawnEnemiesByTypeOnPlayer() {}
		
		public override List<EnemySpawnNode> GetSpawnNodes()
		{
			UnitNode node = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode;
			
			// get nodes from current player node
			PlayerNodeAssignedSpawns nodeSpawns = node.GetComponent<PlayerNodeAssignedSpawns>();
			// The player's current node must carry a PlayerNodeAssignedSpawns component; each call
			// reads the node anew.
			return nodeSpawns.SpawnNodes;
		}
	}
}
