/*
 * Base for spawning actions: subclasses supply enemy classes, types and spawn nodes, and Perform
 * passes the types and nodes to Spawner.Create along with this action's Room and the war-state
 * flag.
 */
using Zenmetor.ContractKiller3;
using System;
using System.Collections.Generic;
namespace SS
{
	public abstract class Action_Spawn : Action
	{
		public class Logger : LoggerSingleton<Action_Spawn.Logger>
		{
			public Logger()
			{
				LoggerSingleton<Action_Spawn.Logger>.SetLoggerName("SS.Action_Spawn");
			}
		}
		/// <summary>
		/// Defaults to true, so enemies spawn in war state unless an instance clears it.
		/// </summary>
		public bool SpawnInWarState = true;
		public abstract List<string> GetEnemyClasses();
		public abstract List<string> GetEnemyTypes();
		public abstract List<EnemySpawnNode> GetSpawnNodes();
		/// <summary>
		/// Lets a caller replace the enemy at a given index in the subclass's list with a new
		/// entry.
		/// </summary>
		public abstract void OverrideEnemy(string newEnemy, int index);
		public override void Init()
		{
			base.Init();
		}
		public override void Release()
		{
			base.Release();
		}
		public override void Perform()
		{
			this.Spawn(this.GetEnemyTypes(), this.GetSpawnNodes());
		}
		/// <summary>
		/// Virtual so a subclass can change how the supplied type and node lists are spawned.
		/// </summary>
		protected virtual void Spawn(List<string> enemyTypes, List<EnemySpawnNode> spawnNodes)
		{
			Zenmetor.ContractKiller3.Room root = null;
			if (spawnNodes.Count > 0 && spawnNodes[0].ParentRoom != null)
			{
				root = spawnNodes[0].ParentRoom.GetComponent<Zenmetor.ContractKiller3.Room>();
			}
			Spawner.Create(enemyTypes, spawnNodes, this.Room, this.SpawnInWarState);
		}
	}
}
