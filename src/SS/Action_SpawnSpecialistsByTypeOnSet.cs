/*
 * Spawns only enemy ids added at runtime through AddEnemy, on nodes found under Parent, and
 * ignores SpawnRecords.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace SS
{
	public class Action_SpawnSpecialistsByTypeOnSet : Action_SpawnEnemiesByType
	{
		public Transform Parent;
		
		private List<EnemySpawnNode> _spawnNodes;
		
		public Action_SpawnSpecialistsByTypeOnSet() {}
		
		/// <summary>
		/// Holds only what AddEnemy added. The base Release clears this list, so enemies must be
		/// added again after a release.
		/// </summary>
		public override List<string> GetEnemyTypes()
		{
			if (_enemiesTypesCache == null)
			{
				_enemiesTypesCache = new List<string>();
			}
			
			return _enemiesTypesCache;
		}
		
		public override void Init()
		{
			base.Init();
			CollectSpawnNodes();
		}

		public override void Release()
		{
			_spawnNodes = null;
			base.Release();
		}

		public override List<EnemySpawnNode> GetSpawnNodes()
		{
			// Collects lazily, so spawn nodes are available even before Init or after Release,
			// unlike the plain set action.
			if (_spawnNodes == null)
			{
				CollectSpawnNodes();
			}

			return _spawnNodes;
		}

		/// <summary>
		/// Appends one id. Duplicates are kept, and each one is a separate spawn.
		/// </summary>
		public void AddEnemy(string newEnemy)
		{
			if (_enemiesTypesCache == null)
			{
				_enemiesTypesCache = new List<string>();
			}
			
			_enemiesTypesCache.Add(newEnemy);
		}
		
		private void CollectSpawnNodes()
		{
			_spawnNodes = new List<EnemySpawnNode>(Parent.GetComponentsInChildren<EnemySpawnNode>());
		}
	}
}
