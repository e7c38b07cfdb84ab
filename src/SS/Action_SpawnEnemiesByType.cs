/*
 * Turns designer-set spawn records into concrete enemy unit ids for a spawn action.
 * GetEnemyClasses expands each record into one class name per unit. GetEnemyTypes maps each class
 * to a unit id, using a cache of reference units grouped by class that Init fills and Release
 * drops. Ordinary classes are resolved by level: the endless-mode level clamped to the rules
 * maximum, or the mission's level for the unit's upgradable type. Subclasses only supply spawn
 * nodes or change how spawning is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using static Zenmetor.ContractKiller3.PrototypeGame;
using UnityEngine;
using UnityEngine.Assertions;

namespace SS
{
	public abstract class Action_SpawnEnemiesByType : Action_Spawn
	{
		[Serializable]
		public class EnemySpawnRecord
		{
			public string EnemyClass;
			public int Count;

			public EnemySpawnRecord() {}
		}
		
		/// <summary>
		/// Each record adds Count copies of EnemyClass. For example {"a",2},{"b",1} gives
		/// ["a","a","b"], and a Count of zero or less adds nothing.
		/// </summary>
		public List<EnemySpawnRecord> SpawnRecords = new List<EnemySpawnRecord>();
		
		protected List<string> _enemiesClassesCache;
		protected List<string> _enemiesTypesCache;
		
		private bool _droneSpawned;
		
		/// <summary>
		/// Maps an enemy class to every DefensiveUnitRef of that class, kept in the order the
		/// reference data returns them.
		/// </summary>
		private Dictionary<string, List<DefensiveUnitRef>> _classesCache;
		
		protected Action_SpawnEnemiesByType() {}
		
		public override void Init()
		{
			base.Init();
			FillClassesCache();
		}

		public override void Release()
		{
			ReleaseClassesCache();
			base.Release();
		}

		/// <summary>
		/// Built once and then reused, so edits to SpawnRecords after the first call are not seen.
		/// </summary>
		public override List<string> GetEnemyClasses()
		{
			if (_enemiesClassesCache == null)
			{
				_enemiesClassesCache = new List<string>();
				
				foreach (var record in SpawnRecords)
				{
					for (int i = 0; i < record.Count; i++)
					{
						_enemiesClassesCache.Add(record.EnemyClass);
					}
				}
			}

			return _enemiesClassesCache;
		}

		public override List<string> GetEnemyTypes()
		{
			// In endless mode the list is rebuilt on every call so the current endless enemy level
			// is picked up; otherwise it is built once.
			if (_enemiesTypesCache == null || Mission.IsEndless)
			{
				// Reset so that each rebuild lets one drone through again. In a PVP duel, three
				// drone-class entries yield one drone id and two nulls, which FindAll removes, so
				// the list gets shorter.
				_droneSpawned = false;
				
				// Keeping Mission dependency in here, otherwise each code, which will try to access enemy types needs invoking mission first
				_enemiesTypesCache = GetEnemyClasses()
					.ConvertAll(enemyClass => GetEnemyId(enemyClass))
					.FindAll(enemy => !string.IsNullOrEmpty(enemy));
			}
			
			return _enemiesTypesCache;
		}

		public override void OverrideEnemy(string newEnemy, int index)
		{
			// Indexes at or past the end are ignored.
			if (index >= GetEnemyTypes().Count)
			{
				return;
			}
			
			GetEnemyTypes()[index] = newEnemy;
		}

		private string GetEnemyId(string enemyClass)
		{
			switch (enemyClass)
			{
				case "boss":
					return GetEnemyId_Boss(enemyClass);
				
				case "sniper_boss_pvp":
					return GetEnemyId_PVPBoss(enemyClass);
				
				default:
					return GetEnemyId_Ordinary(enemyClass);
			}
		}
		
		private string GetEnemyId_Ordinary(string enemyClass)
		{
			if (_classesCache == null)
			{
				FillClassesCache();
			}
			
			// enemyClass must be a key from the reference data, or the dictionary indexer throws.
			List<DefensiveUnitRef> enemyRefs = _classesCache[enemyClass];

			if (Mission.IsPVPDuel && enemyRefs[0] is DroneRef)
			{
				if (Mission.DroneRef != null && !_droneSpawned)
				{
					_droneSpawned = true;
					return Mission.DroneRef.id;
				}

				return null;
			}
			
			// Stays 1 when there is no mission, and in endless mode when no endless controller is
			// present.
			int enemyLevel = 1;
			
			if (Mission != null)
			{
				if (Mission.IsEndless)
				{
					int maxEnemyLevel = Env.play.rules.GetEndlessModeRules().consts.enemyMaxLevel;
					
					if (GameplayController.Present && GameplayController.EndlessModeController != null)
					{
						enemyLevel = GameplayController.EndlessModeController.EnemyLevel;	
					}
					
					if (enemyLevel > maxEnemyLevel)
					{
						enemyLevel = maxEnemyLevel;
					}
				}
				else
				{
					DefensiveUnitTemplateRef enemyTemplateRef = Mission.GetTemplateRef(enemyRefs[0]);
					enemyLevel = Mission.GetEnemyLevel(enemyTemplateRef.upgradable_type);	
				}
			}

			List<DefensiveUnitRef> enemyRefsWithMatchingLevel = enemyRefs.FindAll(defUnitRef => defUnitRef.level == enemyLevel);

			// Fallback case. For example, with refs at levels 1, 2 and 3 and enemyLevel 5,
			// FindLast takes the last ref at level 5 or lower, and the first ref is also added.
			// One of the two is then picked at random.
			if (enemyRefsWithMatchingLevel.Count == 0)
			{
				Debug.LogError("unable to find unit with matching level " + enemyClass + " level " + enemyLevel);
				
				// find all enemy refs with lower level
				DefensiveUnitRef maxLevelLowerRef = enemyRefs.FindLast(defUnit => defUnit.level <= enemyLevel);
				if (maxLevelLowerRef != null)
				{
					enemyRefsWithMatchingLevel.Add(maxLevelLowerRef);
				}

				// fall back to the first enemy ref
				enemyRefsWithMatchingLevel.Add(enemyRefs[0]);
			}

			// The int overload of Random.Range excludes the upper bound, so every candidate can be
			// picked.
			return enemyRefsWithMatchingLevel[UnityEngine.Random.Range(0, enemyRefsWithMatchingLevel.Count)].id;
		}

		private string GetEnemyId_Boss(string enemyClass)
		{
			return Mission.Ref.boss_minds[0];
		}

		private string GetEnemyId_PVPBoss(string enemyClass)
		{
			return Mission != null && Mission.pvpBossData != null ? Mission.pvpBossData.boss_minds[0] : "boss_pvp_sniper_1";
		}

		public void FillClassesCache()
		{
			// Calling it more than once does nothing, so Init and the lazy call in
			// GetEnemyId_Ordinary don't rebuild it.
			if (_classesCache != null)
			{
				return;
			}
			
			_classesCache = new Dictionary<string, List<DefensiveUnitRef>>();

			// preload enemy classes, to avoid per frame reflection queries
			List<DefensiveUnitRef> allRefs = Env.play.reference.GetAll<DefensiveUnitRef>();
			foreach (DefensiveUnitRef defUnitRef in allRefs)
			{
				List<DefensiveUnitRef> defUnitRefList;
				if (!_classesCache.TryGetValue(defUnitRef.template_ref.enemyClass, out defUnitRefList))
				{
					defUnitRefList = new List<DefensiveUnitRef>();
					_classesCache.Add(defUnitRef.template_ref.enemyClass, defUnitRefList);
				}

				defUnitRefList.Add(defUnitRef);
			}
		}

		public void ReleaseClassesCache()
		{
			// The type list is also dropped, so the next GetEnemyTypes call resolves ids again
			// against a fresh class cache.
			_classesCache.Clear();
			_classesCache = null;

			if (_enemiesTypesCache != null)
			{
				_enemiesTypesCache.Clear();
			}
			_enemiesTypesCache = null;
		}
	}
}
