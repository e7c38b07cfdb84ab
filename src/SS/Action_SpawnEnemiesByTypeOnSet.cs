/*
 * Gathers spawn nodes from the children of a Parent transform at Init and hands them to the base
 * spawning.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace SS
{
	public class Action_SpawnEnemiesByTypeOnSet : Action_SpawnEnemiesByType
	{
		public Transform Parent;
		
		private List<EnemySpawnNode> _spawnNodes;
		
		public Action_SpawnEnemiesByTypeOnSet() {}
		
		public override void Init()
		{
			base.Init();
			CollectSpawnNodes();
		}

		public override void Release()
		{
			// Before Init and after Release, GetSpawnNodes returns null.
			_spawnNodes = null;
			base.Release();
		}

		public override List<EnemySpawnNode> GetSpawnNodes()
		{
			return _spawnNodes;
		}

		private void CollectSpawnNodes()
		{
			// Unity's GetComponentsInChildren also searches Parent itself and by default skips
			// inactive objects.
			_spawnNodes = new List<EnemySpawnNode>(Parent.GetComponentsInChildren<EnemySpawnNode>());
		}
	}
}
