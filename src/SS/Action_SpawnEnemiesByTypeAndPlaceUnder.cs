/*
 * Spawns the resolved enemies on a fixed node list and then moves each spawned unit under one
 * chosen transform.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace SS
{
	public class Action_SpawnEnemiesByTypeAndPlaceUnder : Action_SpawnEnemiesByType
	{
		public List<EnemySpawnNode> SpawnNodes;
		public Transform ParentPlace;
		
		public Action_SpawnEnemiesByTypeAndPlaceUnder() {}
		
		public override List<EnemySpawnNode> GetSpawnNodes()
		{
			return SpawnNodes;
		}
		
		protected override void Spawn(List<string> enemyTypes, List<EnemySpawnNode> spawnNodes)
		{
			// PlaceUnder is passed to Spawner.Create as the handler for spawned units.
			Spawner.Create(enemyTypes, spawnNodes, Room, SpawnInWarState, PlaceUnder);
		}

		/// <summary>
		/// Reparents the unit and zeroes its local position and rotation, so it sits exactly at
		/// ParentPlace's pose. A null unit is ignored.
		/// </summary>
		private void PlaceUnder(Unit unit)
		{
			if (unit == null)
			{
				return;
			}

			unit.transform.parent = ParentPlace;
			unit.transform.localPosition = Vector3.zero;
			unit.transform.localRotation = Quaternion.identity;
		}
	}
}
