/*
 * Spawns only enemy ids added at runtime through AddEnemy, on an inspector node list, and ignores
 * SpawnRecords entirely.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;

namespace SS
{
	public class Action_SpawnSpecialistsByTypeOnNodes : Action_SpawnEnemiesByType
	{
		public List<EnemySpawnNode> spawnNodes = new List<EnemySpawnNode>();
		
		public Action_SpawnSpecialistsByTypeOnNodes() {}

		/// <summary>
		/// Replaces class-based resolution: the list holds only what AddEnemy put in. The base
		/// Release clears it, so added enemies are lost on release.
		/// </summary>
		public override List<string> GetEnemyTypes()
		{
			if (_enemiesTypesCache == null)
			{
				_enemiesTypesCache = new List<string>();
			}
			
			return _enemiesTypesCache;
		}
		
		public override List<EnemySpawnNode> GetSpawnNodes()
		{
			return spawnNodes;
		}
		
		/// <summary>
		/// Creates the list if needed, so enemies can be added before anything reads the types.
		/// </summary>
		public void AddEnemy(string newEnemy)
		{
			if (_enemiesTypesCache == null)
			{
				_enemiesTypesCache = new List<string>();
			}
			
			_enemiesTypesCache.Add(newEnemy);
		}
	}
}
